using System;
using System.Windows;

namespace renrelio.vbecs.Control.DialogService
{
    /// <summary>
    /// Shows modal dialogs and message boxes over the main window. The view of a view model is
    /// found by name in the view model's assembly: X.ViewModels.FooViewModel -> X.Views.FooView.
    /// </summary>
    public class DialogService
    {
        public static DialogService Instance { get; } = new DialogService();

        /// <summary>
        /// Shows the view of the view model as a modal dialog; the view closes it by setting its
        /// window's DialogResult. Call on the UI thread.
        /// </summary>
        public bool? ShowDialog(object viewModel)
        {
            var vmType = viewModel.GetType();
            var viewType = vmType.Assembly.GetType(vmType.FullName.Replace("ViewModel", "View"), true);
            var view = Activator.CreateInstance(viewType);
            var window = view as Window ?? new Window
            {
                Content = view,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                Title = vmType.GetProperty("Title")?.GetValue(viewModel) as string ?? string.Empty
            };
            window.DataContext = viewModel;
            var owner = Application.Current?.MainWindow;
            if (owner != null && owner != window && owner.IsVisible)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            return window.ShowDialog();
        }

        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            return Application.Current.Dispatcher.Invoke(() =>
            {
                var owner = Application.Current.MainWindow;
                return owner != null && owner.IsVisible
                    ? MessageBox.Show(owner, messageBoxText, caption, button, icon, defaultResult)
                    : MessageBox.Show(messageBoxText, caption, button, icon, defaultResult);
            });
        }

        public void ShowErrorMessageBox(string message, string caption)
        {
            ShowMessageBox(message, caption, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
        }
    }
}
