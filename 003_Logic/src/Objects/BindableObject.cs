/*
 * Base class for bindable objects with edit transactions. BeginEdit uses reflection to snapshot
 * the public instance properties that have a public setter. CancelEdit writes the snapshot back
 * and raises PropertyChanged for each property descriptor, and EndEdit drops the snapshot. Errorq
 * joins CustomValidation with the indexer's result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Linq;
using System.Reflection;

namespace Logic.Objects
{
    public abstract class BindableObject : INotifyPropertyChanged, IEditableObject, IChangeTracking
    {
        private bool isEditing;
        public bool IsEditing
        {
            get
            {
                return isEditing;
            }
        }

        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            this.PropertyChanged?.Invoke(this, e);
        }
        #endregion

        public virtual string CustomValidation()
        {
            return string.Empty;
        }

        /// <summary>
        /// Example: if CustomValidation returns "Name missing", the result is that text, a newline,
        /// and the indexer's empty string. With no custom error, the result is just the empty
        /// string.
        /// </summary>
        public string Errorq
        {
            get
            {
                var r = CustomValidation();
                if (r != string.Empty)
                {
                    return r + Environment.NewLine + this[string.Empty];
                }
                return this[string.Empty];
            }
        }

        public string this[string columnName]
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Maps property names to their values at BeginEdit; null outside an edit.
        /// </summary>
        protected Dictionary<string, object> originalValues;

        /// <summary>
        /// A second BeginEdit during an edit keeps the first snapshot, and IsEditing is raised
        /// either way. A property whose setter is not public is skipped, since GetSetMethod()
        /// returns only a public accessor.
        /// </summary>
        public void BeginEdit()
        {
            if (!isEditing)
            {
                isEditing = true;
                PropertyInfo[] properties = this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);

                originalValues = new Dictionary<string, object>();

                foreach (PropertyInfo pi in properties)
                {
                    if (pi.GetSetMethod() != null)
                    {
                        originalValues.Add(pi.Name, pi.GetValue(this, null));
                    }
                }
            }
            OnPropertyChanged("IsEditing");
        }

        /// <summary>
        /// Does nothing outside an edit. Otherwise each saved value goes back through its setter,
        /// and PropertyChanged is raised by each descriptor's display name so bindings refresh.
        /// </summary>
        public void CancelEdit()
        {
            if (isEditing)
            {
                foreach (var item in originalValues)
                {
                    this.GetType().GetProperty(item.Key).SetValue(this, item.Value, null);
                }
                originalValues = null;
                isEditing = false;
                OnPropertyChanged("IsEditing");
                IEnumerable<string> properties = TypeDescriptor.GetProperties(this).Cast<PropertyDescriptor>()
                                                    .Select(property => property.DisplayName);

                foreach (var property in properties)
                {
                    OnPropertyChanged(property);
                }
            }
        }

        /// <summary>
        /// Runs even outside an edit and keeps the current values.
        /// </summary>
        public void EndEdit()
        {
            originalValues = null;
            isEditing = false;
            OnPropertyChanged("IsEditing");
        }

        /// <summary>
        /// Both IChangeTracking members throw NotSupportedException.
        /// </summary>
        public void AcceptChanges()
        {
            throw new NotSupportedException();
        }

        public bool IsChanged
        {
            get { throw new NotSupportedException(); }
        }
    }
}
