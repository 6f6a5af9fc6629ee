/*
 * Holds two menu models. MenuItemDefinition, and its empty subclass MenuDefinition, stores menu
 * and launcher settings under ConfigXMLField keys. MenuDefinitionData is a separate bindable
 * object whose setters mostly raise PropertyChanged. The two share several property names but
 * differ in defaults and types: IsLauncher starts false on the definition and true on the data
 * object, and Action is a string on one and a bool on the other. Nothing here copies values
 * between them, and MenuDefinitionData implements IDisposable with an empty overridable hook.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using SOLRELIO.Common;
using SOLRELIO.Configuration;


namespace SOLRELIO.Controls
{
    [Serializable]
    public class MenuItemDefinition : ConfigurationElement
    {
        #region FIELDS
        /// <summary>
        /// Visible defaults to false and Enabled to true; these values stand whenever the matching
        /// key is never assigned.
        /// </summary>
        private bool _Visible = false;
        private bool _isLauncher = false;
        private string _Action = string.Empty;
        private string _ActionType = string.Empty;
        private bool _Enabled = true;
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Assigns false, the value a bool already has, so IsFirstInGroup starts false either way.
        /// </summary>
        public MenuItemDefinition()
        {
            IsFirstInGroup = false;
        }
        [ConfigXMLField("isLauncher")]
        public bool IsLauncher
        {
            get { return _isLauncher; }
            set{_isLauncher = value;}
        }

        [ConfigXMLField("smallIconPath")]
        public string SmallIconPath { get; set; }

        [ConfigXMLField("commandName")]
        public string CommandName { get; set; }

        [ConfigXMLField("shortCutKey")]
        public string ShortCutKey { get; set; }

        [ConfigXMLField("isFirstInGroup")]
        public bool IsFirstInGroup { get; set; }

        [ConfigXMLField("launcher")]
        public string Launcher { get; set; }

        [ConfigXMLField("action")]
        public string Action
        {
            get { return _Action; }
            set { _Action = value; }
        }

        [ConfigXMLField("actionType")]
        public string ActionType
        {
            get { return _ActionType; }
            set { _ActionType = value; }
        }

        [ConfigXMLField("enabled")]
        public bool Enabled
        {
            get { return _Enabled; }
            // Any assignment, even of true, marks the key as mentioned, which lets a reader tell
            // an explicit value from the true default; nothing here clears the flag again.
            set { IsEnableMentioned = true; _Enabled = value; }
        }
        /// <summary>
        /// Has no ConfigXMLField key, so it only changes through the Enabled setter or direct
        /// assignment.
        /// </summary>
        public bool IsEnableMentioned { get; set; }

        [ConfigXMLField("visible")]
        public bool Visible
        {
            get { return _Visible; }
            // Same pattern as Enabled: assignment records IsVisibleMentioned, which separates an
            // explicit false from the default false.
            set { _Visible = value; IsVisibleMentioned = true; }
        }
        public bool IsVisibleMentioned { get; set; }
        [ConfigXMLField("printSectionName")]
        public string PrintSectionName { get; set; }

        [ConfigXMLField("canPrint")]
        public string CanPrint { get; set; }

        [ConfigXMLField("source")]
        public string Source { get; set; }

        [ConfigXMLField("visibleIf")]
        public string VisibleIf { get; set; }

        [ConfigXMLField("placeHolder")]
        public string PlaceHolder { get; set; }
        #endregion

    }

    [Serializable]
    public class MenuDefinition : MenuItemDefinition
    {
    }
    #region MENU DEFINITION DATA

    /// <summary>
    /// Bindable menu entry; each notifying setter raises PropertyChanged with its property name,
    /// even when the new value equals the old one.
    /// </summary>
    public class MenuDefinitionData : INotifyPropertyChanged, IDisposable
    {

        #region FIELDS       
        private string _Name = string.Empty;
        private string _Label = string.Empty;
        private string _CanPrint = string.Empty;
        private string _CommandName = string.Empty;
        private string _LicensedIf = string.Empty;
        private string _IncludeIf = string.Empty;
        private string _LaunchModeIf = string.Empty;
        private string _PrivilegeIf = string.Empty;
        private string _Source = string.Empty;
        private string _SmallIconPath = string.Empty;
        private string _ShortCutKey = string.Empty;
        private bool _Enabled = false;
        /// <summary>
        /// The constructor fills this with an empty list, but the Children setter can still replace
        /// it with null.
        /// </summary>
        private List<MenuDefinitionData> _Children;
        private System.Windows.Input.ICommand _Command;
        /// <summary>
        /// Starts as a boxed false rather than null.
        /// </summary>
        private object _ObjectInfo = false;
        private bool _Action = false;
        private System.Windows.Media.ImageSource _ImageSource;
        /// <summary>
        /// True by default here, whereas MenuItemDefinition.IsLauncher defaults to false.
        /// </summary>
        private bool _IsLauncher = true;
        /// <summary>
        /// Protected so subclasses can raise the event directly; the custom event accessors add and
        /// remove handlers on this field.
        /// </summary>
        protected System.ComponentModel.PropertyChangedEventHandler _PropertyChanged;

        #endregion

        #region PROPERTIES
        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                OnPropertyChanged("Name");
            }
        }

        public string Label
        {
            get { return _Label; }
            set
            {
                _Label = value;
                OnPropertyChanged("Label");
            }
        }

        public string CanPrint
        {
            get { return _CanPrint; }
            set
            {
                _CanPrint = value;
                OnPropertyChanged("CanPrint");
            }
        }

        public bool Enabled
        {
            get { return _Enabled; }
            set
            {
                _Enabled = value;
                OnPropertyChanged("Enabled");
            }
        }

        public string CommandName
        {
            get { return _CommandName; }
            set
            {
                _CommandName = value;
                OnPropertyChanged("CommandName");
            }
        }

        public string LicensedIf
        {
            get { return _LicensedIf; }
            set
            {
                _LicensedIf = value;
                OnPropertyChanged("LicensedIf");
            }
        }

        public string IncludeIf
        {
            get { return _IncludeIf; }
            set
            {
                _IncludeIf = value;
                OnPropertyChanged("IncludeIf");
            }
        }

        public string LaunchModeIf
        {
            get { return _LaunchModeIf; }
            set
            {
                _LaunchModeIf = value;
                OnPropertyChanged("LaunchModeIf");
            }
        }

        public string PrivilegeIf
        {
            get { return _PrivilegeIf; }
            set
            {
                _PrivilegeIf = value;
                OnPropertyChanged("PrivilegeIf");
            }
        }
        public string Source
        {
            get { return _Source; }
            set
            {
                _Source = value;
                OnPropertyChanged("Source");
            }
        }

        public string SmallIconPath
        {
            get { return _SmallIconPath; }
            set
            {
                _SmallIconPath = value;
                OnPropertyChanged("SmallIconPath");
            }
        }
        public string ShortCutKey
        {
            get { return _ShortCutKey; }
            set
            {
                _ShortCutKey = value;
                OnPropertyChanged("ShortCutKey");
            }
        }

        /// <summary>
        /// Assigning a list raises a change for Children, but adding to or removing from the list
        /// itself sends no notification.
        /// </summary>
        public List<MenuDefinitionData> Children
        {
            get { return _Children; }
            set
            {
                _Children = value;
                OnPropertyChanged("Children");
            }
        }

        public System.Windows.Input.ICommand Command
        {
            get { return _Command; }
            set
            {
                _Command = value;
                OnPropertyChanged("Command");
            }
        }

        public bool Action
        {
            get { return _Action; }
            set
            {
                _Action = value;
                OnPropertyChanged("Action");
            }
        }

        public object ObjectInfo
        {
            get { return _ObjectInfo; }
            set
            {
                _ObjectInfo = value;
                OnPropertyChanged("ObjectInfo");
            }
        }

        public System.Windows.Media.ImageSource ImageSource
        {
            get { return _ImageSource; }
            set
            {
                _ImageSource = value;
                OnPropertyChanged("ImageSource");
            }
        }

        /// <summary>
        /// difentiates launchers from menu items 
        /// </summary>
        public bool IsLauncher
        {
            // This setter, like IsMenuItem and IsFirstInGroup, raises no PropertyChanged, so bound
            // views do not see later changes.
            get { return _IsLauncher; }
            set { _IsLauncher = value; }
        }

        public bool IsMenuItem
        {
            set;
            get;
        }

        public List<MenuDefinitionData> SelfList
        {
            // Builds a new one-element list on every read, so two reads return different list
            // instances that hold this same object.
            get { return new List<MenuDefinitionData> { this }; }
        }

        // used for UI displaying the separator
        public bool IsFirstInGroup { get; set; }
        #endregion
        public MenuDefinitionData()
        {

            // IsMenuItem starts false, and Children gets a fresh empty list, so a new entry can be
            // read without null checks.
            IsMenuItem = false;
            _Children = new List<MenuDefinitionData>();
        }
        #region PROPERTY CHANGED EVENT

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _PropertyChanged += value;
            }
            remove
            {
                _PropertyChanged -= value;
            }
        }

        protected void OnPropertyChanged(string info)
        {
            // With no subscribers the field is null and the call is skipped; otherwise each
            // handler receives this object as sender.
            if (_PropertyChanged != null)
            {
                this._PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
            }
        }
        #endregion
        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            // Tells the garbage collector not to finalize this instance; the class declares no
            // finalizer itself.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Virtual and empty, so disposing releases nothing unless a subclass overrides it; Dispose
        /// passes true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        #endregion

    }

    #endregion
}
