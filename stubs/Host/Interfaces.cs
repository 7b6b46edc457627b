// Stand-in for the host program's interface libraries (Sage.PL.Common.Interfaces, Sage.PL.App.Interfaces,
// Sage.PL.Navigation.Interfaces): only the members the JPK view layer calls.
using System;
using System.Collections.Generic;
using System.Windows;
using Sage.PL.Common.Controls.DynamicDialogs.Common;
using Sage.PL.Common.Interfaces.DynamicDialogs.Definitions;

namespace Sage.PL.Common.Interfaces
{
    public enum MessageType { Error, Warning, Information, Question, Other }

    public interface IShowMessage
    {
        void ShowError(string message);
    }

    public interface IWorkResultsLogger
    {
        void SetLogFilePath(string path);
        void Log(MessageType messageType, string message);
    }
}

namespace Sage.PL.Common.Interfaces.CardIndex
{
    public enum FormState { Normal, Show }

    public interface ICardIndexFormsNavigator
    {
        void OpenForm(OpenEditFormArgs args);
    }

    public class OpenEditFormArgs
    {
        public OpenEditFormArgs(string formKey, FormState state)
        {
            FormKey = formKey;
            State = state;
        }

        public string FormKey { get; }
        public FormState State { get; }
        public Dictionary<string, object> Parameters { get; } = new Dictionary<string, object>();

        public void SetParam(string name, object value)
        {
            Parameters[name] = value;
        }
    }
}

namespace Sage.PL.Common.Interfaces.DynamicDialogs
{
    public interface IDialogButton
    {
        DialogButton.Type ButtonType { get; }
    }

    public interface IDynamicDialogProvider
    {
        IDynamicDialogBuilder CreateBuilder();
    }

    public interface IDynamicDialogBuilder
    {
        IDialogDefinitionViewModel<IDialogButton> ViewModel { get; }
        IDynamicDialogBuilder SetTitle(string title);
        IDynamicDialogBuilder SetMessage(MessageType messageType, string message);
        IDynamicDialogBuilder AddButtons(params DialogButton[] buttons);
        IDynamicDialog CreateDialog();
    }

    public interface IDynamicDialog
    {
        /// <summary>Returns the clicked button; a dialog with a progress bar is shown modeless and returns null at once.</summary>
        IDialogButton ShowDialog(bool isModal = true, Size? size = null, bool showWhenReady = true, bool showOnlyEnabledAfterStart = true, bool removeButtons = true);
    }
}

namespace Sage.PL.Common.Interfaces.DynamicDialogs.Definitions
{
    public interface IDialogDefinitionViewModel
    {
        IList<object> DynamicActionsPanel { get; }
        IList<object> SummaryPanel { get; }
        void CloseWindow();
    }

    public interface IDialogDefinitionViewModel<TButton> : IDialogDefinitionViewModel where TButton : IDialogButton
    {
    }
}

namespace Sage.PL.App.Interfaces
{
    public interface IApplicationInfo
    {
        string ProductNameWithLine { get; }
    }
}

namespace Sage.PL.Navigation.Interfaces
{
    public interface IShellNavigator
    {
        TView ShowView<TView>(Func<TView> viewSupplier, bool createNew = false, Action<TView> showAction = null) where TView : class;
    }
}
