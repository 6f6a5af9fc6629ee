/*
 * Turns a configuration menu group into a bindable tree of MenuDefinitionData nodes and holds the
 * view's current tree, launcher, method and popup selections. The constructor stores the device's
 * resource provider and package before walking the menu, because AddSubElements uses the provider
 * for labels and GetImageSource uses the package for icons. The selection and MenuList setters
 * raise property-change notifications, and Dispose releases the tree and drops the device
 * references.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using SOLRELIO.Core;
using SOLRELIO.UI;
using SOLRELIO.Device;
using SOLRELIO.Util;
using SOLRELIO.Localization;
using SOLRELIO.Configuration;
using SOLRELIO.Common;

namespace SOLRELIO.Controls
{
	public class ParameterizeViewModel : SOLRELIOBase
	{
		MenuDefinitionData _MenuList = new MenuDefinitionData();
		private object _SelectedLauncher=null;
		public object SelectedLauncher 
		{
			get 
			{

				return _SelectedLauncher;
			}
			set 
			{
				_SelectedLauncher = value;
				OnPropertyChanged("SelectedLauncher");
			}
		}
		private object _SelectedMethodLanucher = null;
		public object SelectedMethodLanucher 
		{
			get 
			{
				return _SelectedMethodLanucher;
			}
			set 
			{
				_SelectedMethodLanucher=value;
				OnPropertyChanged("SelectedMethodLanucher");
			}
		}
		private object _SelectedPopupLanucher=null;
		public object SelectedPopupLanucher
		{
			get 
			{
				return _SelectedPopupLanucher;
			}
			set 
			{
				_SelectedPopupLanucher=value;
				OnPropertyChanged("SelectedPopupLanucher");
			}
		}
		public MenuDefinitionData MenuList
		{
            get 
            {
                return _MenuList; 
            }
            set
            {
                _MenuList = value;
                OnPropertyChanged("MenuList");
            }
        }

		private IClientDevice _Device;
		private IResourceProvider _ResourceProvider;
		private IDPIPackage _Package;

		private string _SystemGuiLabel  = string.Empty;
		public string SystemGuiLabel
		{
			get {return _SystemGuiLabel;}
			// Unlike the other setters, this one raises no change notification, so bound views
			// won't see later updates.
			set {_SystemGuiLabel=value;}
		}
		public object _TreeSelectedItem=null;
		public object  TreeSelectedItem 
		{
			get 
			{
				return _TreeSelectedItem;
			}
			set 
			{
				_TreeSelectedItem=value;
				OnPropertyChanged("TreeSelectedItem");
			}
		}
		/// <summary>
		/// The device must be non-null, because its provider and package are read here; the root
		/// node itself gets no label or icon, only children.
		/// </summary>
		public ParameterizeViewModel(MenuGroupDefinition menuGroup, IClientDevice device, ILogger logger):base(logger)
        {
            MenuDefinitionData menuList = new MenuDefinitionData();
            _MenuList = menuList;
            _Log = logger;
            _Device = device;
            _ResourceProvider = device.ResourceProvider;
            _Package = device.Package;
            AddSubElements(menuList,menuGroup.Children);
        }
		/// <summary>
		/// Returns a frozen bitmap read from the device package, or null when there is no package
		/// or the package gives no stream for fileName; both cases are logged.
		/// </summary>
		protected ImageSource GetImageSource(string fileName)
		{
			if(_Package==null)
			{
				_Log.Error("ParameterizeViewModel::GetImageSource: _DtmUIApplication or _Package Pointer is NULL", LogType.ErrorLog);
				return null;
			}
				BitmapImage bitImg=null;
				using(Stream stream = _Package.GetFileStream(fileName))
				{
					if(stream!=null)
					{
						bitImg= new BitmapImage();
						bitImg.BeginInit();
						// OnLoad makes EndInit read the whole stream into memory, so the image
						// stays valid after the using block disposes the stream.
						bitImg.CacheOption = BitmapCacheOption.OnLoad;
						bitImg.StreamSource = stream;
						bitImg.EndInit();
						// Freezing makes the bitmap immutable, so it can be used from threads
						// other than the one that created it.
						bitImg.Freeze();
						stream.Close();
						return bitImg;
					}
					else
						_Log.Error(string.Format("ParameterizeViewModel::GetImageSource:Failed to load Image Source. Unable to get stream object for the resource {0}", fileName), LogType.ErrorLog);

				}
			return bitImg;
		}
		/// <summary>
		/// Adds one node per element to menuList.Children and recurses depth-first into
		/// MenuDefinition elements, so their items land under the node just added; returns menuList
		/// itself. Each element is cast to MenuItemDefinition, so any other element type throws.
		/// </summary>
		private MenuDefinitionData AddSubElements(MenuDefinitionData menuList, ReadOnlyObservableConfigurationElementCollection menuCollection)
        {
            foreach (IConfigurationElement ele in menuCollection)
            {
                MenuItemDefinition menu = (MenuItemDefinition)ele;
                MenuDefinitionData data = new MenuDefinitionData();
                data.Name = menu.Name;
                data.Label = _ResourceProvider.GetString(menu.Label);
                data.Children = new List<MenuDefinitionData>();

				if(menu.SmallIconPath!=null)
				{
					ImageSource imgsrc= GetImageSource(menu.SmallIconPath);
					if(imgsrc!=null)
						data.ImageSource = imgsrc;
					else
						_Log.Error("ParameterizeViewModel::AddSubElements: Failed to load Method small icon path. Image source is Null", LogType.ErrorLog);
				}
				// Only entries whose TypeOf is not "Menu" are flagged as items and given launcher
				// and group-start flags; submenus keep the defaults.
				if(menu!=null && menu.TypeOf!="Menu")
				{
					data.IsLauncher = menu.IsLauncher;
					data.IsFirstInGroup=menu.IsFirstInGroup;
					data.IsMenuItem = true;
				}
                menuList.Children.Add(data);
                if (menu is MenuDefinition)
                {
                    AddSubElements(data, menu.Children);
                }
            }
            return menuList;
        }
		/// <summary>
		/// Only the managed path disposes the tree and clears references; the base class is called
		/// either way.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
		  if(disposing)
		  {
			  if(_MenuList!=null)
			  {
				  _MenuList.Dispose();
				  _MenuList=null;
			  }
			

				 _Device=null;
                _Log=null;
                _Package=null;
                _ResourceProvider=null;
		  }
		  base.Dispose(disposing);
		}
    }
}
