// Stand-in for DevExpress.Utils.MVVM (no registry serves DevExpress): the component a view holds
// for its view model, and the fluent API the views bind with.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;

namespace DevExpress.Utils.MVVM
{
    public class MVVMContext : Component
    {
        private static readonly ConditionalWeakTable<Control, MVVMContext> Contexts = new ConditionalWeakTable<Control, MVVMContext>();
        private Control _containerControl;
        private object _viewModel;

        /// <summary>The view this context serves; a document service finds the context through it.</summary>
        public Control ContainerControl
        {
            get { return _containerControl; }
            set
            {
                _containerControl = value;
                Contexts.Remove(value);
                Contexts.Add(value, this);
            }
        }

        /// <summary>The type of view model made (as a POCO view model) on first use when none was set.</summary>
        public Type ViewModelType { get; set; }

        public object GetViewModel()
        {
            return _viewModel ?? (_viewModel = ViewModelSource.Create(ViewModelType));
        }

        public void SetViewModel(Type viewModelType, object viewModel)
        {
            ViewModelType = viewModelType;
            _viewModel = viewModel;
        }

        public MVVMContextFluentAPI<TViewModel> OfType<TViewModel>() where TViewModel : class
        {
            return new MVVMContextFluentAPI<TViewModel>(this);
        }

        /// <summary>The context a view registered as its ContainerControl, or null.</summary>
        public static MVVMContext FromControl(Control view)
        {
            return Contexts.TryGetValue(view, out MVVMContext context) ? context : null;
        }

        /// <summary>A service of the view model's own container under the key, else of the default container.</summary>
        public static TService GetService<TService>(object viewModel, string key) where TService : class
        {
            var owner = viewModel as ViewModelBase;
            return owner != null ? owner.ServiceContainer.GetService<TService>(key) : ServiceContainer.Default.GetService<TService>(key);
        }
    }

    public class MVVMContextFluentAPI<TViewModel> where TViewModel : class
    {
        private readonly MVVMContext _context;

        public MVVMContextFluentAPI(MVVMContext context)
        {
            _context = context;
        }

        public TViewModel ViewModel
        {
            get { return (TViewModel)_context.GetViewModel(); }
        }

        /// <summary>Calls action with the property's new value each time the view model raises its change.</summary>
        public void SetTrigger<TValue>(Expression<Func<TViewModel, TValue>> property, Action<TValue> action)
        {
            string name = ((MemberExpression)property.Body).Member.Name;
            Func<TViewModel, TValue> read = property.Compile();
            TViewModel viewModel = ViewModel;
            ((INotifyPropertyChanged)viewModel).PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == name) action(read(viewModel));
            };
        }

        /// <summary>Two-way binding of a control property to a view model property.</summary>
        public void SetBinding<TControl, TValue>(TControl control, Expression<Func<TControl, object>> controlProperty,
            Expression<Func<TViewModel, TValue>> property) where TControl : Control
        {
            string name = MemberName(property.Body);
            Binding binding = control.DataBindings.Add(MemberName(controlProperty.Body), ViewModel, name, true,
                DataSourceUpdateMode.OnPropertyChanged);
            // Mono's bindings do not follow INotifyPropertyChanged, so a change is read in here.
            ((INotifyPropertyChanged)ViewModel).PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName != name) return;
                if (control.InvokeRequired) control.BeginInvoke(new Action(binding.ReadValue));
                else binding.ReadValue();
            };
        }

        private static string MemberName(Expression body)
        {
            var unary = body as UnaryExpression;
            return ((MemberExpression)(unary != null ? unary.Operand : body)).Member.Name;
        }
    }
}
