// Stand-in for the DevExpress WinForms MVVM services (no registry serves DevExpress): a message box
// service and a document manager that shows a view as a modal flyout dialog over the main window.
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Mvvm;

namespace DevExpress.Utils.MVVM.Services
{
    public class MessageBoxService : IMessageBoxService
    {
        private readonly Func<IWin32Window> _owner;

        public MessageBoxService(Func<IWin32Window> owner)
        {
            _owner = owner;
        }

        public MessageResult ShowMessage(string messageBoxText, string caption, MessageButton button, MessageIcon icon = MessageIcon.None)
        {
            DialogResult result = MessageBox.Show(_owner(), messageBoxText, caption, (MessageBoxButtons)Enum.Parse(typeof(MessageBoxButtons), button.ToString()),
                icon == MessageIcon.Error ? MessageBoxIcon.Error : icon == MessageIcon.Question ? MessageBoxIcon.Question
                : icon == MessageIcon.Warning ? MessageBoxIcon.Warning : icon == MessageIcon.Information ? MessageBoxIcon.Information : MessageBoxIcon.None);
            return (MessageResult)Enum.Parse(typeof(MessageResult), result.ToString());
        }
    }

    /// <summary>
    /// CreateDocument(viewName, viewModel) makes the view whose type is named viewName (a Control of a
    /// loaded assembly) and hands it the view model through its MVVMContext.
    /// </summary>
    public class FlyoutDocumentManagerService : IDocumentManagerService
    {
        private readonly Func<Control> _owner;

        public FlyoutDocumentManagerService(Func<Control> owner)
        {
            _owner = owner;
        }

        public IDocument CreateDocument(string documentType, object viewModel)
        {
            Type viewType = AppDomain.CurrentDomain.GetAssemblies().Where(assembly => !assembly.IsDynamic)
                .SelectMany(assembly => assembly.GetTypes())
                .First(type => type.Name == documentType && typeof(Control).IsAssignableFrom(type) && !type.IsAbstract);
            var view = (Control)Activator.CreateInstance(viewType);
            MVVMContext.FromControl(view)?.SetViewModel(viewModel.GetType(), viewModel);
            return new FlyoutDocument(_owner(), view, viewModel);
        }
    }

    public class FlyoutDocument : IDocument, IDocumentOwner
    {
        private readonly Control _owner;
        private readonly Form _form;
        private bool _forced;

        public FlyoutDocument(Control owner, Control view, object content)
        {
            _owner = owner;
            Content = content;
            view.Dock = DockStyle.Fill;
            _form = new Form
            {
                FormBorderStyle = FormBorderStyle.FixedDialog,
                StartPosition = FormStartPosition.CenterParent,
                ShowInTaskbar = false,
                MinimizeBox = false,
                MaximizeBox = false,
                ClientSize = view.Size,
                Text = (content as IDocumentContent)?.Title?.ToString() ?? ""
            };
            _form.Controls.Add(view);
            _form.FormClosing += (sender, e) =>
            {
                // A close by the user asks the content first; a forced close does not.
                if (!_forced) (Content as IDocumentContent)?.OnClose(e);
            };
            _form.FormClosed += (sender, e) => (Content as IDocumentContent)?.OnDestroy();
            if (content is IDocumentContent documentContent) documentContent.DocumentOwner = this;
        }

        public object Content { get; }

        /// <summary>Modal: returns once the flyout is closed.</summary>
        public void Show()
        {
            _form.ShowDialog(_owner?.FindForm());
        }

        public void Close(bool force = true)
        {
            _forced = force;
            // A modal flyout under another one (the wait flyout over the sign-in) ends its loop by its result.
            _form.DialogResult = DialogResult.Cancel;
            _form.Close();
        }

        void IDocumentOwner.Close(IDocumentContent documentContent, bool force)
        {
            Close(force);
        }
    }
}
