/*
 * Hosts one BaseUserControl at a time, chosen by matching an IResult's ClassID to a TemplateType
 * in TemplateTypes. LoadContent builds or reuses the control and gives it the page's app bar and
 * State. It then calls the control's ResultAndControlLoaded either at once or when the result
 * raises ResultLoaded. The page forwards back-key and navigated-from events through
 * OnBackNavigation and UnLoadContent; UnLoadContent also resets the view-model's preserved and
 * tombstoning flags.
 */
using System;
using System.Linq;

using System.Collections.ObjectModel;

using System.Windows;
using System.Windows.Controls;

using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

using BrataLio.ViewModel;

namespace BrataLio.BaseUI
{
    public class ContentFrame : Grid
    {
        private BaseUserControl content;
        private bool isBack;
        PhoneApplicationPage _page;

        public static readonly DependencyProperty TemplateTypesProperty =
            DependencyProperty.Register("TemplateTypes",
                                            typeof(TemplateTypeCollection), typeof(ContentFrame),
                                            null);

        public TemplateTypeCollection TemplateTypes
        {
            get { return (TemplateTypeCollection)GetValue(TemplateTypesProperty); }
            set { SetValue(TemplateTypesProperty, value); }
        }

        public void LoadContent(PhoneApplicationPage page, IResult result, bool isBack)
        {
            _page = page;
            this.isBack = isBack;
            TemplateType templateType;

            if (result != null && TryGetTemplateTypeByTypeName(result.ClassID, out templateType))
            {
                // TemplateType caches its control, so every result of this type gets the same
                // instance with a new DataContext.
                content = templateType.BindControl(result);

                if (!Children.Contains(content))
                {
                    // An element can have only one visual parent, so a cached control still held
                    // by another frame is removed from it first.
                    if (content.Parent != null)
                        (content.Parent as ContentFrame).Children.Clear();

                    Children.Add(content);
                }

                if (page != null)
                {
                    // Set on every load so the page shows the app bar of the view now displayed.
                    page.ApplicationBar = content.ApplicationBar;

                    try
                    {
                        content.State = page.State;
                    }
                    catch
                    {
                    }
                }
                LoadCompleted(result, page);
            }
        }

        private void result_ResultLoaded(object sender, EventArgs e)
        {
            if (content != null)
            {
                content.ResultAndControlLoaded(_page, isBack);
            }

            (sender as IResult).ResultLoaded -= result_ResultLoaded;
        }

        public void LoadCompleted(IResult result, PhoneApplicationPage page)
        {
            _page = page;
            // An unloaded result is waited on through ResultLoaded, and the handler unsubscribes
            // itself after one call.
            if (result.IsLoaded && content != null)
            {
                content.ResultAndControlLoaded(_page, isBack);
            }
            else if (!result.IsLoaded)
            {
                result.ResultLoaded += new EventHandler(result_ResultLoaded);
            }
        }

        public void UnLoadContent(System.Windows.Navigation.NavigationEventArgs e, bool isBack)
        {
            if (content != null)
            {
                content.NavigatedFrom(e, isBack);
                Children.Clear();
            }

            // Both flags are cleared whenever content is unloaded, so they affect only content
            // shown before the first navigation away.
            if (MainVMBase.IsAppInstancePreserved)
                MainVMBase.IsAppInstancePreserved = false;

            if (MainVMBase.IsFromTombStoning)
                MainVMBase.IsFromTombStoning = false;
        }

        public void OnBackNavigation(System.ComponentModel.CancelEventArgs e)
        {
            if (content != null)
            {
                content.BackNavigated(e);
            }
        }

        public bool TryGetTemplateTypeByTypeName(string typeName, out TemplateType typeForName)
        {
            // SingleOrDefault throws when two TemplateTypes share a DataTypeName, so the names
            // must be unique.
            typeForName = TemplateTypes.SingleOrDefault(e => e.DataTypeName == typeName);
            return typeForName != null;
        }
    }

    /// <summary>
    /// A collection of TemplateTypes.
    /// </summary>
    public class TemplateTypeCollection : ObservableCollection<TemplateType> { }
}
