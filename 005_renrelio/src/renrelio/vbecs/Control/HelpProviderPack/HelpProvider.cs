/*
 * Attaches a help topic string to any FrameworkElement and answers the Help command (F1 by
 * default) by opening the admin user guide URL of the current VBECS environment. The static
 * constructor binds ApplicationCommands.Help for every FrameworkElement, so the command is enabled
 * wherever a topic has been set. The environment comes from the service locator's IUserContext on
 * first use and is kept in a static field, and any error while opening the guide is shown in a
 * dialog.
 */
using System;
using System.Windows;
using System.Windows.Input;
using renrelio.vbecs.Control.DialogService;
using CommonServiceLocator;
using VBECS.Common2.ClientContext;

namespace renrelio.vbecs.Control.HelpProviderPack
{
    public class HelpProvider
    {
        /// <summary>
        /// Stays null until a lookup succeeds, so each Help request tries the lookup again until
        /// then.
        /// </summary>
        private static IVbecsEnvironment _vbecsEnvironment;

        public static readonly DependencyProperty HelpTopicProperty =
            DependencyProperty.RegisterAttached( "HelpTopic", typeof( string ), typeof( HelpProvider ) );

        /// <summary>Path to admin user guide.</summary>
        public const string AdminUserGuideName = @"\VistA Blood Establishment Computer Software (VBECS) 2.3.0 Admin User Guide.pdf";

        static HelpProvider()
        {
            // Hook up global Help EventHandlers
            CommandManager.RegisterClassCommandBinding( typeof( FrameworkElement ),
                new CommandBinding( ApplicationCommands.Help, ShowHelpExecuted, ShowHelpCanExecute ) );
        }

        public static string GetHelpTopic( DependencyObject obj )
        {
            return (string) obj.GetValue( HelpTopicProperty );
        }

        public static void SetHelpTopic( DependencyObject obj, string value )
        {
            obj.SetValue( HelpTopicProperty, value );
        }

        private static void ShowHelpTopic( string helpTopic )
        {
            if ( _vbecsEnvironment == null )
            {
                _vbecsEnvironment = ServiceLocator.Current.TryResolve<IUserContext>()?.VbecsEnvironment;
            }
            if ( _vbecsEnvironment != null )
            {
                try
                {
                    System.Windows.Forms.Help.ShowHelp( null, _vbecsEnvironment.AdminUserGuideUrl );
                }
                catch ( Exception )
                {
                    // Any failure while opening is shown to the user instead of escaping the
                    // command handler.
                    DialogService.DialogService.Instance.ShowErrorMessageBox(
                        $"{_vbecsEnvironment.AdminUserGuideUrl} not found", "Error" );
                }
            }
        }

        private static void ShowHelpCanExecute( object sender, CanExecuteRoutedEventArgs e )
        {
            // When no topic is set, CanExecute keeps its default of false.
            if ( GetHelpTopic( sender as FrameworkElement ) != null )
            {
                e.CanExecute = true;
            }
        }

        private static void ShowHelpExecuted( object sender, ExecutedRoutedEventArgs e )
        {
            ShowHelpTopic( GetHelpTopic( sender as FrameworkElement ) );
        }
    }
}
