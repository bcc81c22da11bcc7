/*
 * Raised when a TemplateType's DataTemplate fails to produce its control. It carries the result
 * being shown and the template type, with the original failure as the inner exception.
 */
using System;

namespace BrataLio.BaseUI
{
    public class ContentFrameTemplateLoadFailedException : Exception
    {
        public ContentFrameTemplateLoadFailedException(
            string message, Exception innerException,
            ViewModel.IResult context, TemplateType templateType)
            : base(message, innerException)
        {
            Context = context;
            TemplateType = templateType;
        }

        public ViewModel.IResult Context
        { get; private set; }

        public TemplateType TemplateType
        { get; private set; }
    }
}
