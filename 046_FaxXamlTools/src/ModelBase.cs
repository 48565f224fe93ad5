using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Fax.XamlTools
{
    /// <summary>
    /// The base of the suite's view models: property change notification, validity from the
    /// registered <see cref="ModelProperty{TModel,TBacking}"/> validators, dependencies between
    /// properties and commands, and the dialog side of <see cref="IDialogModel"/>.
    /// </summary>
    public class ModelBase : INotifyPropertyChanged, IDialogModel, IDisposable
    {
        /// <summary>The context of the thread that created the model (normally the UI thread), used by <see cref="Post"/>.</summary>
        private readonly SynchronizationContext context = SynchronizationContext.Current;
        private readonly ValidatorCollection validators = new ValidatorCollection("Model");
        private WeakReference clientArea;
        private string title;
        private DialogAcceptCommand acceptCommand;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The dialog title.</summary>
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                DoPropertyChanged("Title");
            }
        }

        /// <summary>The buttons a <see cref="Dialog"/> shows for this model.</summary>
        public DialogButtons Buttons { get; set; } = DialogButtons.AcceptCancel;

        /// <summary>Accepts the dialog showing this model when <see cref="IsValid"/>.</summary>
        public Command AcceptCommand
        {
            get { return acceptCommand ?? (acceptCommand = new DialogAcceptCommand(this, parameter => IsValid)); }
        }

        /// <summary>Whether every registered validator passes.</summary>
        public virtual bool IsValid
        {
            get { return validators.Validate(); }
        }

        /// <summary>Whether the dialog's buttons are enabled (bound by <see cref="DialogClientArea"/>).</summary>
        public bool IsReady
        {
            get { return true; }
        }

        protected void DoPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void DoPropertyChanged<T>(Expression<Func<T>> property)
        {
            DoPropertyChanged(GetName(property));
        }

        /// <summary>Tells listeners that every property may have changed.</summary>
        protected void DoEverythingChanged()
        {
            DoPropertyChanged(string.Empty);
        }

        internal void DoValidityChanged()
        {
            DoPropertyChanged("IsValid");
        }

        internal void RegisterValidator(Func<bool> validator, string propertyName)
        {
            validators.Add(new Validator(propertyName, validator));
        }

        /// <summary>Runs the action on the thread that created the model (at once when it has no synchronization context).</summary>
        protected void Post(Action action)
        {
            if (context == null)
                action();
            else
                context.Post(state => action(), null);
        }

        /// <summary>Raises PropertyChanged for <paramref name="dependent"/> whenever the value of <paramref name="source"/> changes.</summary>
        protected RegistrationToken RegisterPropertyDependency<TDependent, TSource>(Expression<Func<TDependent>> dependent, Expression<Func<TSource>> source)
        {
            return RegisterPropertyDependency(dependent, this, source);
        }

        /// <summary>
        /// Raises PropertyChanged for <paramref name="dependent"/> whenever the value of
        /// <paramref name="source"/> has changed after <paramref name="sourceObject"/> raised PropertyChanged.
        /// </summary>
        protected RegistrationToken RegisterPropertyDependency<TDependent, TSource>(Expression<Func<TDependent>> dependent, INotifyPropertyChanged sourceObject, Expression<Func<TSource>> source)
        {
            var dependentName = GetName(dependent);
            var getSource = source.Compile();
            var last = getSource();
            PropertyChangedEventHandler handler = (sender, e) =>
            {
                var current = getSource();
                if (Equals(current, last))
                    return;
                last = current;
                DoPropertyChanged(dependentName);
            };
            sourceObject.PropertyChanged += handler;
            return Token(() => sourceObject.PropertyChanged -= handler);
        }

        /// <summary>Makes WPF ask the command's CanExecute again whenever a property of this model changes.</summary>
        protected RegistrationToken RegisterCommandDependency(ICommand command)
        {
            PropertyChangedEventHandler handler = (sender, e) => Post(CommandManager.InvalidateRequerySuggested);
            PropertyChanged += handler;
            return Token(() => PropertyChanged -= handler);
        }

        /// <summary>Makes WPF ask the command's CanExecute again whenever the given property of this model changes.</summary>
        protected RegistrationToken RegisterCommandDependency<T>(ICommand command, Expression<Func<T>> property)
        {
            var name = GetName(property);
            PropertyChangedEventHandler handler = (sender, e) =>
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                    Post(CommandManager.InvalidateRequerySuggested);
            };
            PropertyChanged += handler;
            return Token(() => PropertyChanged -= handler);
        }

        public virtual void Initialize(FrameworkElement clientArea)
        {
            this.clientArea = new WeakReference(clientArea);
        }

        /// <summary>Returns whether the model accepts; the dialog stays open when it does not.</summary>
        public Task<bool> Accept()
        {
            return OnAccept();
        }

        public Task Cancel(bool explicitCancel)
        {
            return OnCancel();
        }

        protected virtual Task<bool> OnAccept()
        {
            return Task.FromResult(IsValid);
        }

        protected virtual Task OnCancel()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// The window of the content this model was initialized with, or else the application window
        /// whose DataContext is this model, or null.
        /// </summary>
        public Window TryGetWindow()
        {
            var element = clientArea != null ? clientArea.Target as DependencyObject : null;
            var window = element != null ? Window.GetWindow(element) : null;
            if (window == null && Application.Current != null)
                window = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.DataContext == this);
            return window;
        }

        /// <summary>Closes the window showing this model with the given result.</summary>
        protected void CloseDialog(bool? result)
        {
            DialogCommand.CloseDialog(TryGetWindow(), result);
        }

        /// <summary>Releases what a derived model holds; the base holds nothing.</summary>
        public virtual void Dispose()
        {
        }

        private static string GetName<T>(Expression<Func<T>> property)
        {
            var body = property.Body is UnaryExpression ? ((UnaryExpression)property.Body).Operand : property.Body;
            return ((MemberExpression)body).Member.Name;
        }

        private static RegistrationToken Token(Action remove)
        {
            var token = new RegistrationToken();
            token.Add(new DependencyRemover(remove));
            return token;
        }

        /// <summary>Undoes one registration (see <see cref="RegistrationToken"/>).</summary>
        public class DependencyRemover
        {
            private readonly Action remove;

            internal DependencyRemover(Action remove)
            {
                this.remove = remove;
            }

            public void Remove()
            {
                remove();
            }
        }
    }
}
