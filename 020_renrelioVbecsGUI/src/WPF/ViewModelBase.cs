/*
 * Links WPF views to the Windows Forms side. FrmWPFContainer hosts a UserControl in an
 * ElementHost, and when that control's DataContext is a ViewModelBase, the form copies its lock
 * function and title and hands the view model a reference to itself. ViewConstructor creates the
 * form, then the view, and assigns the view, which runs that hookup at once and again whenever the
 * DataContext changes. The DelegateCommand types adapt plain delegates to ICommand.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using renrelio.vbecs.Common;
using UserControl = System.Windows.Controls.UserControl;

namespace renrelio.vbecs.GUI.WPF
{
    public class ViewModelBase : NotifyPropertyChanged
    {
        private string _logoHeaderText;
        private VbecsBaseForm _vbecsBaseForm;

        public string LogoHeaderText
        {
            get { return _logoHeaderText; }
            set
            {
                _logoHeaderText = value;
                // Raised on every set, even when the value is unchanged.
                RaisePropertyChanged(() => LogoHeaderText);
            }
        }

        /// <summary>Title the hosting form takes.</summary>
        public string FormText { get; set; }

        /// <summary>The hosting form; set by it once this is the view's DataContext.</summary>
        public VbecsBaseForm VbecsBaseForm
        {
            get { return _vbecsBaseForm; }
            set
            {
                _vbecsBaseForm = value;
                RaisePropertyChanged(() => VbecsBaseForm);
            }
        }

        /// <summary>
        /// Read by the hosting form only when this object becomes the view's DataContext, so it
        /// must be set before then.
        /// </summary>
        public LockFunctions LockFunction { get; set; }
    }

    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public DelegateCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public void Execute() => _execute();

        /// <summary>
        /// With no predicate given, the command can always run.
        /// </summary>
        public bool CanExecute() => _canExecute == null || _canExecute();

        /// <summary>
        /// Handlers are discarded, so the command never signals that CanExecute changed.
        /// </summary>
        event EventHandler ICommand.CanExecuteChanged { add { } remove { } }

        bool ICommand.CanExecute(object parameter) => CanExecute();

        void ICommand.Execute(object parameter) => Execute();
    }

    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public DelegateCommand(Action<T> execute)
        {
            _execute = execute;
        }

        event EventHandler ICommand.CanExecuteChanged { add { } remove { } }

        bool ICommand.CanExecute(object parameter) => true;

        /// <summary>
        /// A parameter not of type T, null included, runs the action with default(T); a
        /// DelegateCommand&lt;int&gt; given the string "5" runs with 0.
        /// </summary>
        void ICommand.Execute(object parameter) => _execute(parameter is T value ? value : default(T));
    }

    /// <summary>
    /// A form hosting a WPF view. A ViewModelBase that becomes the view's DataContext gets the
    /// form, and the form takes its title and lock function.
    /// </summary>
    public class FrmWPFContainer : VbecsBaseForm
    {
        private readonly ElementHost _host = new ElementHost { Dock = System.Windows.Forms.DockStyle.Fill };
        private UserControl _wpfUserControl;

        public FrmWPFContainer()
        {
            Controls.Add(_host);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public UserControl WPFUserControl
        {
            get { return _wpfUserControl; }
            set
            {
                _wpfUserControl = value;
                _host.Child = value;
                // The handler reruns the hookup for each later DataContext, and the direct call
                // covers a DataContext that is already set.
                value.DataContextChanged += (sender, e) => attach(e.NewValue);
                attach(value.DataContext);
            }
        }

        private void attach(object dataContext)
        {
            if (dataContext is ViewModelBase viewModel)
            {
                LockFunction = viewModel.LockFunction;
                // An empty title leaves the form's current text in place.
                if (!string.IsNullOrEmpty(viewModel.FormText))
                    Text = viewModel.FormText;
                // Set last, so a view model reacting to this change finds the form's lock function
                // and title already applied.
                viewModel.VbecsBaseForm = this;
            }
        }
    }

    public static class ViewConstructor
    {
        public static TForm CreateFormAndView<TView, TForm>() where TView : UserControl, new() where TForm : FrmWPFContainer, new()
        {
            var form = new TForm();
            form.WPFUserControl = new TView();
            return form;
        }
    }
}
