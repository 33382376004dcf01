/*
 * Mirrors the LoginViewModel's SecureString password into the PasswordBox and copies the box's
 * SecurePassword back on edits. The form follows whichever LoginViewModel is its DataContext,
 * subscribing to the new one, unsubscribing the old and showing the new one's password straight
 * away.
 */
using System.ComponentModel;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using SolidWorksAddIn.UI.ViewModels;

namespace SolidWorksAddIn.UI.Controls
{
    /// <summary>
    /// Interaction logic for LoginForm.xaml. A PasswordBox can't be bound, so the password is
    /// handed to the view model here and taken back when the view model replaces it.
    /// </summary>
    public partial class LoginForm : UserControl
    {
        public LoginForm()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private LoginViewModel ViewModel => DataContext as LoginViewModel;

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribing the old view model keeps its later password changes from reaching this
            // form.
            if (e.OldValue is LoginViewModel oldViewModel)
            {
                oldViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }

            if (e.NewValue is LoginViewModel newViewModel)
            {
                newViewModel.PropertyChanged += OnViewModelPropertyChanged;
                ShowPassword();
            }
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(LoginViewModel.Password))
            {
                ShowPassword();
            }
        }

        private void ShowPassword()
        {
            // NetworkCredential turns the SecureString into plain text for the box; setting the
            // box raises its PasswordChanged event, so it is written only when the text differs.
            var password = new NetworkCredential(string.Empty, ViewModel.Password).Password;
            if (PasswordBox.Password != password)
            {
                PasswordBox.Password = password;
            }
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.Password = PasswordBox.SecurePassword;
            }
        }
    }
}
