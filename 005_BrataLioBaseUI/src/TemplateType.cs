using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using BrataLio.ViewModel;

namespace BrataLio.BaseUI
{
    /// <summary>
    /// A data bound to a specific template.
    /// </summary>
    public class TemplateType
    {
        private BaseUserControl control;

        /// <summary>
        /// Gets or sets the type of the data the TemplateType handlers.
        /// Eventually will become strongly typed.
        /// </summary>
        public string DataTypeName { get; set; }

        /// <summary>
        /// Gets or sets the template type.
        /// </summary>
        public DataTemplate Template { get; set; }

        /// <summary>
        /// Binds this TemplateType to a specific control in the ContentFrame
        /// Control is created at the first time the Bindcontrol is called
        /// </summary>
        /// <param name="context">The DataContext to assign to the binding</param>
        /// <returns>A new TemplateType bound by control templating.</returns>
        /// <exception cref="ArgumentNullException"/>
        public BaseUserControl BindControl(IResult context)
        {
            // The template is loaded only on the first call. Later calls rebind the same control,
            // so its state and event hooks carry over between results.
            if (context == null)
                throw new ArgumentNullException("context");

            if (control == null)
            {
                try
                {
                    control = Template.LoadContent() as BaseUserControl;
                }
                catch (Exception ex)
                {
                    // The thread id and CheckAccess are logged, since loading a template off the
                    // UI thread is one cause of failure here.
                    string message = string.Format(CultureInfo.InvariantCulture,
                        "Failed loading Template content for ContentFrame. " +
                        "Threading: ManagedThreadId={0}, DataTemplate.CheckAccess={1}; " +
                        "IResult: ClassID={2}, ID={3}, IsLoaded={4}; " +
                        "TemplateType: DataTypeName={5}; " +
                        "Inner Exception: [{6}]",
                        Thread.CurrentThread.ManagedThreadId, this.Template.CheckAccess(),
                        context.ClassID, context.Id, context.IsLoaded,
                        DataTypeName,
                        ex.ToString()
                        );
                    throw new ContentFrameTemplateLoadFailedException(message, ex, context, this);
                }
            }

            // Template content that is not a BaseUserControl leaves control null, and this line
            // then throws a NullReferenceException.
            control.DataContext = context;
            return control;
        }

    }
}
