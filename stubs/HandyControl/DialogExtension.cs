/*
 * Stand-in for HandyControl (not served on NuGet), written from its callers in EasyPay and
 * TorlaVex.AccountPay: the view model of a shown Dialog is its content's DataContext.
 * Initialize<TViewModel> lets the caller set it up; GetResultAsync<T> completes with its Result
 * when the view model calls CloseAction, which also closes the dialog.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using HandyControl.Controls;

namespace HandyControl.Tools.Extension
{
    /// <summary>A dialog's view model: sets Result, then calls CloseAction to close the dialog.</summary>
    public interface IDialogResultable<T>
    {
        T Result { get; set; }

        Action CloseAction { get; set; }
    }

    public static class DialogExtension
    {
        /// <summary>Hands the dialog content's view model to configure and returns the dialog.</summary>
        public static Dialog Initialize<TViewModel>(this Dialog dialog, Action<TViewModel> configure)
        {
            configure?.Invoke(GetViewModel<TViewModel>(dialog));
            return dialog;
        }

        /// <summary>Completes with the view model's Result once it calls CloseAction; the dialog closes then.</summary>
        public static Task<TResult> GetResultAsync<TResult>(this Dialog dialog)
        {
            var vm = GetViewModel<IDialogResultable<TResult>>(dialog);
            var done = new TaskCompletionSource<TResult>();
            vm.CloseAction = () =>
            {
                dialog.Close();
                done.TrySetResult(vm.Result);
            };
            return done.Task;
        }

        private static TViewModel GetViewModel<TViewModel>(Dialog dialog)
        {
            if (dialog.Content is FrameworkElement element && element.DataContext is TViewModel vm)
            {
                return vm;
            }
            throw new InvalidOperationException($"The dialog content's DataContext is not a {typeof(TViewModel).Name}.");
        }
    }
}
