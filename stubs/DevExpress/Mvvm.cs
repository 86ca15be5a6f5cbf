// Stand-in for DevExpress.Mvvm (no registry serves DevExpress): view model base, service
// container and the service interfaces this program calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

namespace DevExpress.Mvvm
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        private ServiceContainer _serviceContainer;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>This view model's services; a lookup that finds none here asks ServiceContainer.Default.</summary>
        public ServiceContainer ServiceContainer
        {
            get { return _serviceContainer ?? (_serviceContainer = new ServiceContainer(ServiceContainer.Default)); }
        }

        /// <summary>The owner of the document showing this view model, when it is an IDocumentContent.</summary>
        public IDocumentOwner DocumentOwner
        {
            get { return (this as IDocumentContent)?.DocumentOwner; }
        }

        protected T GetService<T>() where T : class
        {
            return ServiceContainer.GetService<T>();
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> expression)
        {
            RaisePropertyChanged(((MemberExpression)expression.Body).Member.Name);
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public enum ServiceSearchMode { PreferLocal }

    public class ServiceContainer
    {
        public static ServiceContainer Default { get; } = new ServiceContainer(null);

        private readonly ServiceContainer _parent;
        private readonly List<KeyValuePair<string, object>> _services = new List<KeyValuePair<string, object>>();

        public ServiceContainer(ServiceContainer parent)
        {
            _parent = parent;
        }

        public void RegisterService(object service)
        {
            RegisterService(null, service);
        }

        /// <summary>A service registered again under the same key and type replaces the earlier one.</summary>
        public void RegisterService(string key, object service)
        {
            lock (_services)
            {
                _services.RemoveAll(s => s.Key == key && s.Value.GetType() == service.GetType());
                _services.Add(new KeyValuePair<string, object>(key, service));
            }
        }

        public void UnregisterService(object service)
        {
            lock (_services)
            {
                _services.RemoveAll(s => s.Value == service);
            }
        }

        public T GetService<T>() where T : class
        {
            return (T)GetService(typeof(T), null, ServiceSearchMode.PreferLocal);
        }

        public T GetService<T>(string key) where T : class
        {
            return (T)GetService(typeof(T), key, ServiceSearchMode.PreferLocal);
        }

        /// <summary>The latest service of the type under the key (with no key, an unkeyed one first).</summary>
        public object GetService(Type type, string key, ServiceSearchMode searchMode)
        {
            // searchMode is only passed on to the parent, so lookup always tries this container
            // and then its parent; DevExpress also offers LocalOnly and PreferParents.
            return Find(type, key) ?? _parent?.GetService(type, key, searchMode);
        }

        private object Find(Type type, string key)
        {
            lock (_services)
            {
                var matches = _services.Where(s => type.IsInstanceOfType(s.Value)).Reverse().ToList();
                if (!string.IsNullOrEmpty(key))
                {
                    return matches.FirstOrDefault(s => s.Key == key).Value;
                }
                return matches.Where(s => string.IsNullOrEmpty(s.Key)).Concat(matches).FirstOrDefault().Value;
            }
        }
    }

    public enum MessageButton { OK, OKCancel, YesNoCancel, YesNo }

    public enum MessageIcon { None, Error, Question, Warning, Information }

    public enum MessageResult { None, OK, Cancel, Yes, No }

    public interface IMessageBoxService
    {
        MessageResult ShowMessage(string messageBoxText, string caption, MessageButton button, MessageIcon icon = MessageIcon.None);
    }

    public interface IDocumentManagerService
    {
        IDocument CreateDocument(string documentType, object viewModel);
    }

    /// <summary>
    /// Only Show is declared here, whereas DevExpress's IDocument also has Close, Hide, Id, Title
    /// and Content.
    /// </summary>
    public interface IDocument
    {
        void Show();
    }

    public interface IDocumentOwner
    {
        void Close(IDocumentContent documentContent, bool force = true);
    }

    public interface IDocumentContent
    {
        IDocumentOwner DocumentOwner { get; set; }
        object Title { get; }
        void OnClose(CancelEventArgs e);
        void OnDestroy();
    }

    public interface ISupportParameter
    {
        object Parameter { get; set; }
    }

    public struct DateTimeRange
    {
        public DateTimeRange(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }

        public DateTime Start { get; }
        public DateTime End { get; }
    }
}
