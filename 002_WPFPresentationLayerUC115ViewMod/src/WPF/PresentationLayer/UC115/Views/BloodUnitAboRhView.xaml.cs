/*
 * Code-behind for several UC115 user controls. Most constructors only load their XAML layout.
 * PatientSelectionView also creates its own view model and makes it the binding source. It then
 * routes a data-grid double-click to the view model's OK command and puts keyboard focus in the
 * specimen box once loaded.
 */
using System.Windows;
using System.Windows.Controls;
using WPF.PresentationLayer.UC115.ViewModels;
using WPF.PresentationLayer.UC115.Views;
using renrelio.vbecs.BOL;

namespace WPF.PresentationLayer.UC115.Views
{
    #region PatientSelectionView

    /// <summary>
    /// Interaction logic for PatientSelectionView.xaml
    /// </summary>
    public partial class PatientSelectionView : UserControl
    {
        /// <summary>
        /// One view model per view instance. Both event handlers below act on this same object.
        /// </summary>
        PatientSelectionViewModel _viewModel;

        public PatientSelectionView()
        {
            InitializeComponent();

            _viewModel = new PatientSelectionViewModel();
            // Set after InitializeComponent, so the bindings built from the XAML resolve against
            // this view model instance.
            this.DataContext = _viewModel;
        }

        /// <summary>
        /// A double-click on a grid row works as a shortcut for the OK command. CanExecute is
        /// checked first, so a double-click does nothing while the command is unavailable.
        /// </summary>
        private void DataGrid_MouseDoubleClick_1(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (_viewModel.OKCommand.CanExecute())
            {
                _viewModel.OKCommand.Execute();
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus is set on Loaded rather than in the constructor, because a WPF element must be
            // in a live visual tree to take keyboard focus.
            txtSpecimenUid.Focus();
        }
    }

    #endregion

    #region PatientAntigenTypingVIew

    /// <summary>
    /// Interaction logic for PatientAntigenTypingVIew.xaml
    /// </summary>
    public partial class PatientAntigenTypingView : UserControl
    {
        /// <summary>
        /// Only builds the XAML layout; this constructor sets no DataContext.
        /// </summary>
        public PatientAntigenTypingView()
        {
            InitializeComponent();
        }
    }

    #endregion

    #region PatientXMatchView
    /// <summary>
    /// Interaction logic for PatientXMatchView.xaml
    /// </summary>
    public partial class PatientXMatchView : UserControl
    {
        public PatientXMatchView()
        {
            InitializeComponent();
        }
    }
    #endregion

    #region PatientDATView
    /// <summary>
    /// Interaction logic for PatientDATView.xaml
    /// </summary>
    public partial class PatientDATView : UserControl
    {
        public PatientDATView()
        {
            InitializeComponent();
        }
    }
    #endregion

    #region PatientABSView
    /// <summary>
    /// Interaction logic for PatientABSView.xaml
    /// </summary>
    public partial class PatientABSView : UserControl
    {
        public PatientABSView()
        {
            InitializeComponent();
        }
    }
    #endregion

    #region PatientABORhView
    /// <summary>
    /// Interaction logic for PatientABORhView.xaml
    /// </summary>
    public partial class PatientABORhView : UserControl
    {
        public PatientABORhView()
        {
            InitializeComponent();
        }
    }
    #endregion

    #region PatientTASView
    /// <summary>
    /// Interaction logic for PatientTASView.xaml
    /// </summary>
    public partial class PatientTASView : UserControl
    {
        public PatientTASView()
        {
            InitializeComponent();
        }
    }
    #endregion

        #region BloodUnitAboRhView

    /// <summary>
    /// Interaction logic for BloodUnitAboRhView.xaml
    /// </summary>
    public partial class BloodUnitAboRhView : UserControl
    {
        /// <summary>
        /// Like the other patient views, this only builds its XAML layout and attaches no view
        /// model here.
        /// </summary>
        public BloodUnitAboRhView()
        {
            InitializeComponent();
        }
    }

    #endregion
}
