// Stand-in for DevExpress.Xpo, DevExpress.Persistent and DevExpress.ExpressApp (no registry serves
// DevExpress): plain objects with no database behind them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DevExpress.Xpo
{
    public class Session
    {
    }

    public class XPCollection<T> : Collection<T>
    {
    }

    public class XPObject
    {
        private readonly Dictionary<string, object> _collections = new Dictionary<string, object>();

        /// <summary>
        /// The session is ignored here, unlike XPO, where the object joins that session for loading
        /// and saving.
        /// </summary>
        public XPObject(Session session)
        {
        }

        /// <summary>
        /// Stores a differing value and returns true, but raises no change notification, unlike
        /// XPO.
        /// </summary>
        protected bool SetPropertyValue<T>(string propertyName, ref T propertyValueHolder, T newValue)
        {
            if (Equals(propertyValueHolder, newValue)) return false;
            propertyValueHolder = newValue;
            return true;
        }

        /// <summary>The same collection on every call for one property name.</summary>
        protected XPCollection<T> GetCollection<T>(string propertyName)
        {
            // Starts empty and stays in memory, unlike XPO, which loads the association's items
            // through the session.
            if (!_collections.TryGetValue(propertyName, out object collection))
            {
                _collections[propertyName] = collection = new XPCollection<T>();
            }
            return (XPCollection<T>)collection;
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class AssociationAttribute : Attribute
    {
        public AssociationAttribute()
        {
        }

        public AssociationAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ValueConverterAttribute : Attribute
    {
        public ValueConverterAttribute(Type converterType)
        {
            ConverterType = converterType;
        }

        public Type ConverterType { get; }
    }
}

namespace DevExpress.Xpo.Metadata
{
    public abstract class ValueConverter
    {
        public abstract Type StorageType { get; }
        public abstract object ConvertToStorageType(object value);
        public abstract object ConvertFromStorageType(object value);
    }
}

namespace DevExpress.Persistent.Base
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ImageNameAttribute : Attribute
    {
        public ImageNameAttribute(string imageName)
        {
            ImageName = imageName;
        }

        public string ImageName { get; }
    }

    public interface IPermissionPolicyUser
    {
    }

    public interface IPermissionPolicyRoleWithUsers
    {
        IEnumerable<IPermissionPolicyUser> Users { get; }
    }
}

namespace DevExpress.Persistent.BaseImpl.PermissionPolicy
{
    public class PermissionPolicyRoleBase : DevExpress.Xpo.XPObject
    {
        public PermissionPolicyRoleBase(DevExpress.Xpo.Session session) : base(session)
        {
        }
    }
}

namespace DevExpress.ExpressApp.SystemModule
{
    public class ProcessNewObjectEventArgs : EventArgs
    {
        public ProcessNewObjectEventArgs(object newObject, object objectSpace, object view)
        {
            NewObject = newObject;
        }

        public object NewObject { get; }
    }
}
