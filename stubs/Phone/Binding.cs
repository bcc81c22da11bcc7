// Stand-in for the phone's data binding (System.Windows.Data.Binding): the bound value follows
// the element's DataContext and, along the binding's path, the source's PropertyChanged.
using System.Collections.Generic;
using System.ComponentModel;

namespace System.Windows.Data
{
    /// <summary>
    /// This binding carries only a dot-separated path, so it always reads from the DataContext and
    /// only flows from source to target; the phone's Binding also has Source, ElementName, Mode and
    /// Converter, and its path also takes indexers.
    /// </summary>
    public class Binding
    {
        internal readonly string[] Path;

        public Binding()
            : this("")
        {
        }

        public Binding(string path)
        {
            this.Path = path.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }

    internal sealed class BindingExpression
    {
        private readonly FrameworkElement target;
        private readonly DependencyProperty property;
        private readonly Binding binding;
        private readonly List<INotifyPropertyChanged> sources = new List<INotifyPropertyChanged>();

        internal BindingExpression(FrameworkElement target, DependencyProperty property, Binding binding)
        {
            this.target = target;
            this.property = property;
            this.binding = binding;
        }

        internal void Attach()
        {
            this.target.DataContextChanged += this.Update;
            this.Update();
        }

        internal void Detach()
        {
            this.target.DataContextChanged -= this.Update;
            this.Unlisten();
        }

        private void Update()
        {
            this.Unlisten();
            object value = this.target.DataContext;
            foreach (var name in this.binding.Path)
            {
                if (value == null)
                    break;
                var source = value as INotifyPropertyChanged;
                if (source != null)
                {
                    source.PropertyChanged += this.OnSourceChanged;
                    this.sources.Add(source);
                }
                var member = value.GetType().GetProperty(name);
                value = member != null ? member.GetValue(value) : null;
            }
            this.target.SetValue(this.property, value);
        }

        private void OnSourceChanged(object sender, PropertyChangedEventArgs e)
        {
            int index = this.sources.IndexOf((INotifyPropertyChanged)sender);
            if (index >= 0 && (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == this.binding.Path[index]))
                this.Update();
        }

        private void Unlisten()
        {
            foreach (var source in this.sources)
                source.PropertyChanged -= this.OnSourceChanged;
            this.sources.Clear();
        }
    }
}
