using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    public partial class MethodWidget : WidgetControl, SOLRELIO.UI.IWizard
    {
        #region private
        /// <summary>
        /// The node currently on screen. Load sets it, and the insertion methods use it as their
        /// anchor. RemovePage and RemoveAllPages compare against its value so that the page being
        /// shown is never disposed by them.
        /// </summary>
        private LinkedListNode<PageNode> _CurrentPage = null;
        /// <summary>
        /// Set only by LoadLastPage, to the node of the first page flagged IsLast. Dispose clears
        /// it.
        /// </summary>
        private LinkedListNode<PageNode> _MethodCompletePage = null;
        /// <summary>
        /// Backing delegate for FinishMethodClicked. FinishClick invokes it with this control and
        /// the current page object.
        /// </summary>
        private OverlayFinishMethodEventHandler _FinishMethodClicked = null;
        /// <summary>
        /// Maps each abort method name to whether it has its own page (true) or runs through the
        /// AbortMethodType object without UI (false). AddAbortMethod fills it, and
        /// ProcessAbortMethods drains it one key at a time.
        /// </summary>
        private Dictionary<string, bool> _AbortMethodCollection = null;
        /// <summary>
        /// Typed view of Definition, set in Initialize. While it is null, Launch logs an error and
        /// returns, and CreatePageNode cannot look up layouts.
        /// </summary>
        private MethodWidgetDefinition _MethodWidgetDefinition = null;
        /// <summary>
        /// Set once cancellation is under way. While it is true and _ProcessingAbortMethods is
        /// false, AddMethodPage, AddPageAfter, AddPageBefore, SetActionButtonState and
        /// LoadNextCallbackHandler return without effect, and BackClick stops before loading a
        /// page.
        /// </summary>
        private bool _IsMethodCancelled = false;
        /// <summary>
        /// True while abort methods are being run. It reopens the gates that _IsMethodCancelled
        /// closes, so abort pages can still be inserted and their buttons updated.
        /// </summary>
        private bool _ProcessingAbortMethods = false;
        /// <summary>
        /// The most recent instance created from AbortMethodType. It is kept so that Dispose can
        /// dispose it.
        /// </summary>
        private object _AbortMethod = null;

        /// <summary>
        /// Raised by the Finish button after the current page's OnFinish has run. The current
        /// IMethodPage is passed as the argument.
        /// </summary>
        public event OverlayFinishMethodEventHandler FinishMethodClicked
        {
            add { _FinishMethodClicked += value; }
            remove { _FinishMethodClicked -= value; }
        }

        /// <summary>
        /// Returns null when no Device is attached. Otherwise it returns a controller bound to that
        /// device and its logger.
        /// </summary>
        protected override SOLRELIO.UI.IWidgetController CreateDeviceWidget()
        {
            if (this.Device == null)
            {
                return null;
            }
            return new MethodWidgetController(this.Device, this.Device.Logger);
        }

        /// <summary>
        /// Write-only. It enables or disables just the page content area and leaves the action
        /// buttons as they are.
        /// </summary>
        public bool IsWidgetEnabled
        {
            set
            {
                WidgetPlaceHolder.IsEnabled = value;
            }
        }
        #endregion private

        #region protected
        /// <summary>
        /// The pages of the running method, in navigation order: Back and Next follow its Previous
        /// and Next links. AddFirst and AddLast detach any earlier node with the same layout name
        /// before inserting. AddPageAfter reuses such a node instead of inserting a second one.
        /// </summary>
        private LinkedList<PageNode> _PageList = new LinkedList<PageNode>();
        #endregion protected

        #region public

        /// <summary>
        /// Caps the size at 650 by 450 and starts in the non-cancelled state. The abort dictionary
        /// is created here, so AddAbortMethod works even before Initialize.
        /// </summary>
        public MethodWidget()
        {
            InitializeComponent();
            
            this.MaxWidth = 650;
            this.MaxHeight = 450;

            _IsMethodCancelled = false;
            _ProcessingAbortMethods = false;
            _AbortMethodCollection = new Dictionary<string, bool>();
        }

        /// <summary>
        /// Requires Device, its ResourceProvider and Definition. If any of them is missing, it logs
        /// and returns with _MethodWidgetDefinition still null, which turns Launch into a logged
        /// no-op.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            if (this.Device == null || this.Device.ResourceProvider == null || this.Definition == null)
            {
                Logger.Error("MethoWidget::Initialize:Failed to initialize. Device or Definition is Null");
                return;
            }

            ApplyLabel();

            // The subscription is removed again in Dispose, using an equal delegate over the same
            // method.
            this.Device.ResourceProvider.LanguageChanged += new Localization.LanguageChangedDelegate(OnLanguageChanged);

            // The as cast yields null when the definition is of another type. Launch then logs and
            // returns.
            _MethodWidgetDefinition = this.Definition as MethodWidgetDefinition;
        }

        /// <summary>
        /// Reads all four button captions by resource key. It runs at Initialize and again on every
        /// language change.
        /// </summary>
        private void ApplyLabel()
        {
           
            btnBack.Content = this.Device.ResourceProvider.GetString("res_Back");
            btnCancel.Content = this.Device.ResourceProvider.GetString("res_Cancel");
            btnNext.Content = this.Device.ResourceProvider.GetString("res_Next");
            btnFinish.Content = this.Device.ResourceProvider.GetString("res_Finish");
        }

        /// <summary>
        /// The culture argument is not needed: ApplyLabel re-reads every caption from the resource
        /// provider.
        /// </summary>
        private void OnLanguageChanged(string culture)
        {
            ApplyLabel();
        }

        /// <summary>
        /// launches the method with the default method page.
        /// </summary>
        public void Launch()
        {
            // Looks up the page named by DefaultMethodPage and branches on IsConditionPage. A
            // condition page picks the layout that follows at run time; any other page is laid out
            // directly from configuration.
            if (_MethodWidgetDefinition == null || string.IsNullOrEmpty(_MethodWidgetDefinition.DefaultMethodPage))
            {
                Logger.Error("MethodWidget::Launch:Failed to launch the method, MethodWidgetDefinition or DefaultMethodPage is empty");
                return;
            }

            MethodPageDefinition pageDefinition = this.GetPageDefinition(_MethodWidgetDefinition.DefaultMethodPage);

            // The TypeLoader check here lets both Invoke methods call LoadType without testing it
            // again.
            if (pageDefinition == null || this.Device == null || this.Device.TypeLoader == null)
            {
                Logger.Error(string.Format("MethodWidget::Launch:Failed to Load Method page. Method page definition or device is Null"));
                return;
            }

            if (pageDefinition.IsConditionPage)
            {
                InvokeConditionPage(pageDefinition);
            }
            else
            {
                InvokeNonConditionPage(pageDefinition);
            }
        }

        /// <summary>
        /// Shows the default page with Next and Cancel both greyed out, then asks the page object
        /// for its flow. GetFlow answers through a callback whose value names the page to show
        /// instead. For example, with default page "Start" and callback value "PathA", Start is
        /// removed and PathA is built and loaded with its configured neighbours.
        /// </summary>
        private void InvokeConditionPage(MethodPageDefinition pageDefinition)
        {
            IMethodPage methodPage = null;

            if (_MethodWidgetDefinition == null)
            {
                Logger.Error("MethodWidget::InvokeConditionPage:Failed to launch the method, MethodWidgetDefinition or DefaultMethodPage is empty");
                return;
            }

            string methodName = _MethodWidgetDefinition.DefaultMethodPage;

            // A type that cannot be loaded ends the launch here. InvokeNonConditionPage instead
            // falls back to the layout alone, but for a condition page only the page object can
            // choose the flow.
            System.Type type = this.Device.TypeLoader.LoadType(pageDefinition.Type);
            if (type == null)
            {
                Logger.Error(string.Format("MethodWidget::InvokeConditionPage:Failed to Load Method page for {0}. Unable to load the page type {1}", methodName, pageDefinition.Type));
                return;
            }

            try
            {
                // Page types are constructed with a single logger argument. A type without such a
                // constructor throws here, and the exception is logged.
                methodPage = Activator.CreateInstance(type, new object[] { this.Device.Logger }) as IMethodPage;
            }
            catch (Exception ex)
            {
                Logger.Exception(string.Format("MethodWidget::InvokeConditionPage:Failed to create Page Type instance for the type {0}", methodPage), ex);
                return;
            }

            if (methodPage == null)
            {
                Logger.Error(string.Format("MethodWidget::InvokeConditionPage:Failed to create Page Type instance for the type {0}", methodPage));
                return;
            }

            // The page object gets the controller before GetFlow is called on it.
            methodPage.Controller = this.Controller;

            BuildMethodPageLayout(methodName);
            // Disable hides Back and Finish and greys out Next, then Cancel also greys out Cancel.
            // No navigation is possible until the flow is known.
            this.SetActionButtonState(MethodPageButtonState.Disable);
            this.SetActionButtonState(MethodPageButtonState.Cancel);

            methodPage.GetFlow((GenericCallback)delegate(object callbackPage)
            {
                // The GetFlow callback may arrive on another thread, so the page swap is posted to
                // the UI dispatcher.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    // The default page's node is dropped before the chosen layout is built, so the
                    // list does not keep it. The callback value's ToString() must match a page
                    // name in the configuration, or nothing is added.
                    RemovePage(methodName);
                    BuildMethodPageLayout(callbackPage.ToString());
                }));
            });

        }

        /// <summary>
        /// Shows the default page with an optional page object. When the type cannot be loaded, the
        /// layout is still built from configuration alone.
        /// </summary>
        private void InvokeNonConditionPage(MethodPageDefinition pageDefinition)
        {
            IMethodPage methodPage = null;

            if (_MethodWidgetDefinition == null)
            {
                Logger.Error("MethodWidget::InvokeNonConditionPage:Failed to launch the method, MethodWidgetDefinition or DefaultMethodPage is empty");
                return;
            }

            string methodName = _MethodWidgetDefinition.DefaultMethodPage;
            System.Type type = this.Device.TypeLoader.LoadType(pageDefinition.Type);
            //Special handling for methods without a page type
            //Do not have type but method layout page

            if (type == null)
            {
                BuildMethodPageLayout(methodName);
                return;
            }

            try
            {
                // This instance only receives the controller. It is not stored in any PageNode;
                // Load creates the page object for the node on its first visit.
                methodPage = Activator.CreateInstance(type, new object[] { this.Device.Logger }) as IMethodPage;
            }
            catch (Exception ex)
            {
                Logger.Exception(string.Format("MethodWidget::InvokeNonConditionPage:Failed to create Page Type instance for the type {0}", methodPage), ex);
                return;
            }

            if (methodPage == null)
            {
                Logger.Error(string.Format("MethodWidget::InvokeNonConditionPage:Failed to create Page Type instance for the type {0}", methodPage));
                return;
            }

            methodPage.Controller = this.Controller;
            BuildMethodPageLayout(methodName);
        }

        /// <summary>
        /// Searches only the first child of Definition, which must be a MethodPagesDefinition, and
        /// looks the page up by name through GetElement. It returns null after logging when the
        /// child is of another type or the name is unknown, and null without logging when
        /// Definition has no children.
        /// </summary>
        private MethodPageDefinition GetPageDefinition(string pageName)
        {
            MethodPageDefinition methodPageDefinition = null;

            IConfigurationElement pagesConfiguration = this.Definition.Children.FirstOrDefault();
            if (pagesConfiguration == null)
            {
                return methodPageDefinition;
            }

            if (!(pagesConfiguration is MethodPagesDefinition))
            {
                Logger.Error(string.Format("MethodWidget::GetPageDefinition:Failed to Get Method page definition for {0}. Children is not a MethodPagesDefintion", pageName));
                return methodPageDefinition;
            }

            MethodPagesDefinition methodPageList = pagesConfiguration as MethodPagesDefinition;
            if (methodPageList == null)
            {
                Logger.Error(string.Format("MethodWidget::GetPageDefinition:Failed to Get Method page definition for {0}. Unable to type cast ConfigurationElement to MethodPagesDefintion", pageName));
                return methodPageDefinition;
            }

            methodPageDefinition = methodPageList.GetElement(pageName) as MethodPageDefinition;
            if (methodPageDefinition == null)
            {
                Logger.Error(string.Format("MethodWidget::GetPageDefinition:Failed to typecast methodPaths path name as MethodPath definition for {0}. Method path definition is Null", pageName));
                return methodPageDefinition;
            }

            return methodPageDefinition;
        }


        /// <summary>
        /// Adds the named page with its configured neighbours, resets the buttons to the first-page
        /// layout, initializes the controller and loads whatever is first in the list. On an empty
        /// list, page "B" with PreviousPage "A" and NextPage "C" gives A, B, C, and A is the page
        /// shown.
        /// </summary>
        private void BuildMethodPageLayout(string methodPage)
        {
            this.AddMethodPage(methodPage);
            this.SetActionButtonState(MethodPageButtonState.UnselectFirst);

            if (this.Controller != null)
            {
                // The controller is initialized before Load, so it is ready before ControlFactory
                // builds any page view with it.
                this.Controller.Initialize();
            }

            // The list stays empty when every AddMethodPage step failed or was gated off by
            // cancellation. Nothing is loaded in that case.
            if (_PageList.Count > 0)
            {
                this.Load(_PageList.First);
            }
        }

        /// <summary>
        /// Creates the page node with the given page name.
        /// </summary>
        /// <param name="pageName">Page name.</param>
        /// <returns>Returns page node.</returns>
        private PageNode CreatePageNode(string pageName)
        {
            // A page needs both a layout entry in View and a page entry in the pages definition
            // under the same name. If either is missing, no node is created and the caller logs
            // and skips it. The new node has no page object yet; Load creates it on the page's
            // first visit.
            PageNode pageNode = null;

            //Get page layout definition.
            MethodPageLayoutDefinition pageLayout = _MethodWidgetDefinition.View.GetElement(pageName) as MethodPageLayoutDefinition;
            if (pageLayout == null)
            {
                Logger.Error(string.Format("MethodWidget::CreatePageNode:Failed to create page node for {0}. Method page layout definition is null", pageName));
                return pageNode;
            }

            MethodPageDefinition pageDefinition = GetPageDefinition(pageName);
            if (pageDefinition == null)
            {
                Logger.Error(string.Format("MethodWidget::CreatePageNode:Failed to create page node for {0}. Method page definition is null", pageName));
                return pageNode;
            }

            return new PageNode()
            {
                PageLayoutDefinition = pageLayout,
                PageDefinition = pageDefinition
            };
        }

        /// <summary>
        /// Removes the page from page list.
        /// </summary>
        /// <param name="pageName">Page name.</param>
        public void RemovePage(string pageName)
        {
            // Looks the node up by layout name. Any page other than the one being shown is
            // disposed before it is detached. The page on screen is only detached, because its
            // view is still displayed.
            PageNode pageNode = GetPageNode(pageName);

            if (pageNode == null)
            {
                Logger.Error(string.Format("MethodWidget::RemovePage:Failed to remove page node for {0}. Page Node is null", pageName));
                return;
            }

            // Requires that some page has already been loaded, because _CurrentPage is
            // dereferenced here.
            if (pageNode != _CurrentPage.Value)
            {
                pageNode.Dispose();
            }

            // Remove(T) detaches only the first node holding this value.
            _PageList.Remove(pageNode);
        }

        /// <summary>
        /// Removes all the pages from the page list except the current page.
        /// </summary>
        public void RemoveAllPages()
        {
            // Iterates over a ToList copy, because removing from _PageList while enumerating it
            // directly would throw. Every page except the one shown is disposed and detached,
            // which leaves only the current page in the list.
            if (_PageList != null)
            {
                _PageList.ToList().ForEach(delegate(PageNode P)
                {
                    if (P != null && P != this._CurrentPage.Value)
                    {
                        P.Dispose();
                        _PageList.Remove(P);
                    }
                });
            }

            //Remove all the controls since removed pages are not required
            if (this.Controller != null)
            {
                this.Controller.ClearControlDictionary();
            }
        }

        /// <summary>
        /// A linear scan from the head comparing PageLayoutDefinition.Name with ==, so case
        /// matters. It returns the first match, or null once the walk runs past the last node.
        /// </summary>
        private LinkedListNode<PageNode> GetNode(string pageName)
        {
            LinkedListNode<PageNode> node = _PageList.First;

            while (node != null)
            {
                if (node.Value.PageLayoutDefinition.Name == pageName)
                {
                    break;
                }
                node = node.Next;
            }

            return node;
        }

        /// <summary>
        /// gets the page node for the given page name or null if no page resides in the method with the given name.
        /// </summary>
        /// <param name="pageName">Page name.</param>
        /// <returns>Page node.</returns>
        public PageNode GetPageNode(string pageName)
        {
            // A wrapper over GetNode that logs an error when the name is not in the list and
            // returns the PageNode rather than the list node.
            PageNode pageNode = null;

            LinkedListNode<PageNode> node = GetNode(pageName);

            if (node == null)
            {
                Logger.Error(string.Format("MethodWidget :: GetPageNode : Failed to get node for {0}. Node is null", pageName));
                return pageNode;
            }

            pageNode = node.Value;

            return pageNode;
        }

        /// <summary>
        /// adds the method page with the given page name.
        /// </summary>
        /// <param name="pageName">Page name.</param>
        public void AddMethodPage(string pageName)
        {
            // Appends the page, then puts its PreviousPage at the head of the list and its
            // NextPage at the tail. With an existing list X, adding B (previous A, next C) gives
            // AddLast X, B, then AddFirst A, X, B, then AddLast A, X, B, C.
            if (_IsMethodCancelled && !_ProcessingAbortMethods)
            {
                return;
            }

            MethodPageDefinition pageDefinition = this.GetPageDefinition(pageName);
            if (pageDefinition == null)
            {
                Logger.Error(string.Format("MethodWidget :: AddMethodPage : Failed to get method page for {0}. Method page definition is Null", pageName));
                return;
            }

            // AddLast detaches any node already carrying this name, so adding a page again moves
            // it to the tail instead of duplicating it.
            this.AddLast(pageDefinition.Name);

            if (!string.IsNullOrEmpty(pageDefinition.PreviousPage))
            {
                // The previous page goes to the head of the list, not directly before this page.
                this.AddFirst(pageDefinition.PreviousPage);
            }
            
            if (!string.IsNullOrEmpty(pageDefinition.NextPage))
            {
                this.AddLast(pageDefinition.NextPage);
            }
        }


        /// <summary>
        /// Adds the new page at the beginning of the page list.
        /// </summary>
        /// <param name="pageName">Page name.</param>
        public void AddFirst(string pageName)
        {
            // Reuses the PageNode already in the list, keeping its loaded view and page object.
            // Only a name not yet present gets a freshly created node.
            LinkedListNode<PageNode> existingNode = this.GetNode(pageName);
            PageNode pageNode = existingNode != null ? existingNode.Value : this.CreatePageNode(pageName);

            if (pageNode == null)
            {
                Logger.Error(string.Format("MethodWidget::AddFirst:Failed to create page node for {0}. Page Node is null", pageName));
                return;
            }

            // The old list node is detached before the value is re-added at the head. This moves
            // the page to the front rather than listing it twice.
            PageNode duplicatePageNode = _PageList.Where(P => P.PageLayoutDefinition.Name.Equals(pageName)).FirstOrDefault();
            if (duplicatePageNode != null)
            {
                _PageList.Remove(duplicatePageNode);
            }
            
            _PageList.AddFirst(pageNode);
            // Every head insertion resets the buttons to the first-page layout, which hides Back
            // and Finish.
            this.SetActionButtonState(MethodPageButtonState.UnselectFirst);
        }

        /// <summary>
        /// Adds the new page at the last of the page list.
        /// </summary>
        /// <param name="pageName">Page name.</param>
        public void AddLast(string pageName)
        {
            //Create Page node using the layout definition and test definition
            PageNode pageNode = this.CreatePageNode(pageName);

            // Unlike AddFirst, this always builds a new, unloaded node. Any node already carrying
            // the name is detached below without being disposed, and the new one is appended at
            // the tail.
            if (pageNode == null)
            {
                Logger.Error(string.Format("MethodWidget::AddLast:Failed to create page node for {0}. Page Node is null", pageName));
                return;
            }

            PageNode duplicatePageNode = _PageList.Where(P => P.PageLayoutDefinition.Name.Equals(pageName)).FirstOrDefault();
            if (duplicatePageNode != null)
            {
                _PageList.Remove(duplicatePageNode);
            }

            _PageList.AddLast(pageNode);
        }

        /// <summary>
        /// adds the new page after the current page from the page list.
        /// </summary>
        /// <param name="pageName">Page name.</param>
        public void AddAfter(string pageName)
        {
            // Inserts a second list node for an already-listed page right after the current node.
            // The earlier occurrence stays, so the same PageNode can then appear twice. Nothing
            // happens when the name is not found or when no page has been loaded yet.
            LinkedListNode<PageNode> node = GetNode(pageName);
            PageNode pageNode = node != null ? node.Value : null;

            if (_CurrentPage != null && pageNode != null)
            {
                _PageList.AddAfter(_CurrentPage, pageNode);
            }
        }

        /// <summary>
        /// adds the page with pagename after the given page "afterPage".
        /// </summary>
        /// <param name="pageName">Page name.</param>
        public void AddPageAfter(string afterPage, string pageName)
        {
            // Inserts a new node after the named anchor and then adds that page's configured
            // NextPage after it and PreviousPage before it. For example, with current page "Read"
            // and error page "Err" whose NextPage is "Done", the list gains Read, Err, Done at
            // that position.
            if (_IsMethodCancelled && !_ProcessingAbortMethods)
            {
                return;
            }

            LinkedListNode<PageNode> afterNode = GetNode(afterPage);

            if (afterNode == null)
            {
                Logger.Error(string.Format("MethodWidget :: AddPageAfter : Failed to get node after {0} for page {1}. position is null", afterPage, pageName));
                return;
            }

            // The node is created before the duplicate check. A page whose definitions are missing
            // is therefore logged and skipped even when a node with that name already exists.
            PageNode pageNode = CreatePageNode(pageName);
            if (pageNode == null)
            {
                Logger.Error(string.Format("MethodWidget :: AddPageAfter : Failed to create page node after {0} for page {1}. position is null", afterPage, pageName));
                return;
            }

            PageNode duplicatePageNode = _PageList.Where(P => P.PageLayoutDefinition.Name.Equals(pageName)).FirstOrDefault();
            if (duplicatePageNode != null)
            {
                // An existing page keeps its position and is not inserted again. Only its
                // configured neighbours are added around it.
                this.AddNextPreviousPage(duplicatePageNode);
                return;
            }

            _PageList.AddAfter(afterNode, pageNode);
            this.AddNextPreviousPage(pageNode);
        }

        /// <summary>
        /// adds the new page before the current page from the page list.
        /// </summary>
        /// <param name="pageName">Page name.</param>
        public void AddBefore(string pageName)
        {
            // Like AddAfter, but the extra list node for the already-listed page goes immediately
            // before the current node. GetPageNode logs when the name is unknown.
            PageNode pageNode = GetPageNode(pageName);
            if (_CurrentPage != null && pageNode != null)
            {
                _PageList.AddBefore(_CurrentPage, pageNode);
            }
        }

        /// <summary>
        /// adds the page with pageName before the entered page "beforePage".
        /// </summary>
        /// <param name="pageName">Page name.</param>
        public void AddPageBefore(string beforePage, string pageName)
        {
            // Unlike AddPageAfter, this inserts only a page already in the list, as a second list
            // node before the anchor. An unknown page name is ignored without logging, and no
            // configured neighbours are added.
            if (_IsMethodCancelled && !_ProcessingAbortMethods)
            {
                return;
            }

            LinkedListNode<PageNode> beforeNode = GetNode(beforePage);
            if (beforeNode != null)
            {
                LinkedListNode<PageNode> node = GetNode(pageName);
                PageNode pageNode = node != null ? node.Value : null;
                if (pageNode != null)
                {
                    _PageList.AddBefore(beforeNode, pageNode);
                }
            }
        }

        /// <summary>
        /// Finds the node through GetNode, which compares layout names, using the page definition's
        /// Name, so the two names must agree. It then inserts freshly created nodes for NextPage
        /// directly after it and PreviousPage directly before it, with no duplicate check. If the
        /// NextPage node cannot be created, the method returns before PreviousPage is tried.
        /// </summary>
        private void AddNextPreviousPage(PageNode pageNode)
        {
            LinkedListNode<PageNode> nodeRef = GetNode(pageNode.PageDefinition.Name);

            if (nodeRef == null)
            {
                Logger.Error(string.Format("MethodWidget::AddNextPreviousPage:Failed to get node for page {0}. position is null", pageNode.PageDefinition.Name));
                return;
            }

            if (!string.IsNullOrEmpty(pageNode.PageDefinition.NextPage))
            {
                PageNode nextpageNode = CreatePageNode(pageNode.PageDefinition.NextPage);
                if (nextpageNode == null)
                {
                    Logger.Error(string.Format("MethodWidget::AddNextPreviousPage:Failed to create nextpage node {0}. Unable to add nextpage to the PageList", pageNode.PageDefinition.NextPage));
                    return;
                }
                _PageList.AddAfter(nodeRef, nextpageNode);
            }

            if (!string.IsNullOrEmpty(pageNode.PageDefinition.PreviousPage))
            {
                PageNode prevPageNode = CreatePageNode(pageNode.PageDefinition.PreviousPage);
                if (prevPageNode == null)
                {
                    Logger.Error(string.Format("MethodWidget::AddNextPreviousPage:Failed to create nextpage node {0}. Unable to add previous page to the PageList", pageNode.PageDefinition.PreviousPage));
                    return;
                }
                _PageList.AddBefore(nodeRef, prevPageNode);
            }
        }

        /// <summary>
        /// Loads the specified page node.
        /// </summary>
        /// <param name="pageNode">Page node to be loaded.</param>
        private void Load(LinkedListNode<PageNode> pageNode)
        {
            // The order matters. The outgoing page's Leave runs before _CurrentPage moves, then
            // the incoming page is built and entered on its first visit or re-entered later, and
            // only after that is its view put on screen.
            if (pageNode == null)
            {
                Logger.Error("MethodWidget :: Load : Failed to load new page. Newpage is null");
                return;
            }

            //Call leave implementation
            if (this._CurrentPage != null && this._CurrentPage.Value != null && this._CurrentPage.Value.Page != null)
            {
                this._CurrentPage.Value.Page.Leave();
            }

            // _CurrentPage moves even if creating the page object fails below. Later Back and Next
            // calls then start from this node.
            this._CurrentPage = pageNode;

            if (pageNode == null || pageNode.Value == null)
            {
                Logger.Error(string.Format("MethodWidget::Load:Unable to load the page node, pagenode or PageNode value is null"));
                return;
            }

            // The view and page object are built only on a page's first visit. Once Page is set,
            // the else branch re-enters the existing page and shows the view it built before.
            if (pageNode.Value.Page == null && this.Device != null && this.Device.ControlFactory != null && this.Controller != null)
            {
                //Create the LayOut
                pageNode.Value.View = this.Device.ControlFactory.CreateControl(this.Controller, pageNode.Value.PageLayoutDefinition) as UIElement;

                // A page definition without a Type gets a plain MethodPage. With a Type, the class
                // is loaded and constructed with the logger.
                if (!string.IsNullOrEmpty(pageNode.Value.PageDefinition.Type))
                {
                    System.Type type = this.Device.TypeLoader.LoadType(pageNode.Value.PageDefinition.Type);
                    try
                    {
                        pageNode.Value.Page = Activator.CreateInstance(type, new object[] { this.Device.Logger }) as IMethodPage;
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(string.Format("MethodWidget::Load: Failed to create Page Type instance for the type {0}", type), ex);
                        return;
                    }

                    if (pageNode.Value.Page == null)
                    {
                        Logger.Error(string.Format("MethodWidget::Load: Failed to create Page Type instance for the type {0}", type));
                        return;
                    }
                }
                else
                {
                    pageNode.Value.Page = new MethodPage(this.Device.Logger);
                }

                // Wizard is set to this control as IWizard. PageDefinition receives the layout
                // definition, not the MethodPageDefinition.
                pageNode.Value.Page.Wizard = this;
                pageNode.Value.Page.Controller = this.Controller;
                pageNode.Value.Page.PageDefinition = pageNode.Value.PageLayoutDefinition;

                //Call enter implementation
                pageNode.Value.Page.Enter();
            }
            else
            {
                pageNode.Value.Page.ReEnter();
            }

            // A page flagged IsLast replaces Back and Next with an enabled Finish and greys out
            // Cancel.
            if (pageNode.Value.PageDefinition.IsLast)
            {
                this.SetActionButtonState(MethodPageButtonState.ProcessingComplete);
            }

            WidgetPlaceHolder.Content = pageNode.Value.View;
        }

        /// <summary>
        /// Loads the last page in the current method.
        /// </summary>
        private void LoadLastPage()
        {
            // Loads the first page flagged IsLast, in list order, and remembers its node. If no
            // page carries the flag, nothing is loaded. After a cancel page is inserted, this
            // shows the cancel page only if that page is flagged IsLast and no earlier page in the
            // list is.
            PageNode endOfMethodPage = _PageList.Where(p => p.PageDefinition.IsLast).FirstOrDefault();

            if (endOfMethodPage != null)
            {
                // Find(T) returns the first list node holding this value.
                _MethodCompletePage = _PageList.Find(endOfMethodPage);
                this.Load(_MethodCompletePage);
            }
        }

        /// <summary>
        /// Sets the state of the action button.
        /// </summary>
        /// <param name="state">MethodPageButtonState.</param>
        public void SetActionButtonState(MethodPageButtonState state)
        {
            // Once cancellation has closed the gates, button changes are ignored. A call from a
            // non-UI thread re-posts itself to the dispatcher and returns at once, so the new
            // state is applied later.
            if (_IsMethodCancelled && !_ProcessingAbortMethods)
            {
                return;
            }

            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.SetActionButtonState(state);
                }));
                return;
            }

            switch (state)
            {
                // None leaves every button as it is.
                case MethodPageButtonState.None:
                    break;

                // First-page layout: Back and Finish are hidden, and Next and Cancel are shown and
                // enabled.
                case MethodPageButtonState.UnselectFirst:
                    btnBack.Visibility = Visibility.Hidden;
                    btnNext.Visibility = Visibility.Visible;
                    btnNext.IsEnabled = true;
                    btnFinish.Visibility = Visibility.Hidden;
                    btnCancel.Visibility = Visibility.Visible;
                    btnCancel.IsEnabled = true;
                    break;

                // The same layout as UnselectFirst, but with Next greyed out.
                case MethodPageButtonState.Disable:
                    btnBack.Visibility = Visibility.Hidden;
                    btnNext.Visibility = Visibility.Visible;
                    btnNext.IsEnabled = false;
                    btnFinish.Visibility = Visibility.Hidden;
                    btnCancel.Visibility = Visibility.Visible;
                    btnCancel.IsEnabled = true;
                    break;

                // Middle-page layout: Back, Next and Cancel are all shown and enabled, and Finish
                // is hidden.
                case MethodPageButtonState.NormalProcessing:
                    btnBack.IsEnabled = true;
                    btnBack.Visibility = Visibility.Visible;
                    btnNext.Visibility = Visibility.Visible;
                    btnNext.IsEnabled = true;
                    btnFinish.Visibility = Visibility.Hidden;
                    btnCancel.Visibility = Visibility.Visible;
                    btnCancel.IsEnabled = true;
                    break;

                // End-page layout: only Finish (enabled) and a greyed-out Cancel are shown.
                case MethodPageButtonState.ProcessingComplete:
                    btnBack.Visibility = Visibility.Hidden;
                    btnNext.Visibility = Visibility.Hidden;
                    btnFinish.Visibility = Visibility.Visible;
                    btnFinish.IsEnabled = true;
                    btnCancel.Visibility = Visibility.Visible;
                    btnCancel.IsEnabled = false;
                    break;

                // Cancel and AbortButtonEnabled change only Cancel's enabled flag and keep
                // whatever visibility an earlier state set.
                case MethodPageButtonState.Cancel:
                    btnCancel.IsEnabled = false;
                    break;

                case MethodPageButtonState.AbortButtonEnabled:
                    btnCancel.IsEnabled = true;
                    break;

                // The same layout as ProcessingComplete, but with Finish greyed out as well.
                case MethodPageButtonState.Finish:
                    btnBack.Visibility = Visibility.Hidden;
                    btnNext.Visibility = Visibility.Hidden;
                    btnFinish.Visibility = Visibility.Visible;
                    btnFinish.IsEnabled = false;
                    btnCancel.Visibility = Visibility.Visible;
                    btnCancel.IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Loads the error page after the current page, or the abort page if the read reported no error or warning.
        /// </summary>
        public void LoadAbortOrErrorPageAfterReadFail(ReadResponse readResponse, string customErrorMsg, string abortPage, string errorPage, LoadNextCallback resultCallback)
        {
            // A missing response or result collection is handled as an abort, not as an error.
            if (readResponse == null || readResponse.ResultCollection == null)
            {
                Logger.Error("MethodWidget :: LoadErrorWarningPage : read response is null");
                LoadAbortPage(resultCallback, abortPage);
                return;
            }

            // Matches Classification against "warning" and "error" without regard to case. If no
            // item carries either, the abort page is loaded instead of the error page.
            ItemValueResult readResult = readResponse.ResultCollection.ToList().Where(RC => RC != null &&
                                                                              RC.StatusCode != null &&
                                                                              !string.IsNullOrEmpty(RC.StatusCode.Classification) &&
                                                                              (RC.StatusCode.Classification.ToLower().Equals("warning") ||
                                                                              RC.StatusCode.Classification.ToLower().Equals("error"))).FirstOrDefault();


            if (readResult == null)
            {
                LoadAbortPage(resultCallback, abortPage);
                return;
            }
            
            string statusMessage = string.Empty;

            // The text comes from the first item classified error or warning whose Message is
            // non-empty. For example, with items [ok, warning with empty message, error "res_X"],
            // the error item supplies it. Message is passed to the resource provider as a resource
            // key when one is available, and used as it stands otherwise.
            foreach (SOLRELIO.Data.ItemValueResult itemResult in readResponse.ResultCollection)
            {
                if (itemResult == null)
                {
                    Logger.Debug("MethodWidget :: LoadErrorWarningPage : Item result is null.");
                    continue;
                }
                else if (itemResult.StatusCode == null || string.IsNullOrEmpty(itemResult.StatusCode.Message) || string.IsNullOrEmpty(itemResult.StatusCode.Classification))
                {
                    Logger.Debug(string.Format("MethodWidget :: LoadErrorWarningPage : {0} status message is empty.", itemResult.Name));
                    continue;
                }

                string errorstatus  = itemResult.StatusCode.Classification;

                if (errorstatus.ToLower().Equals("error") || errorstatus.ToLower().Equals("warning"))
                {
                    if (this.Device == null || this.Device.ResourceProvider == null)
                    {
                        statusMessage = itemResult.StatusCode.Message;
                        Logger.Debug("MethodWidget :: LoadErrorWarningPage : Device or ResourceProvided is null.");
                        break;
                    }
                    
                    statusMessage = this.Device.ResourceProvider.GetString(itemResult.StatusCode.Message);
                    break;
                }
            }

            // The error page goes right after the current page before resultCallback runs. When
            // the callback is LoadNextCallbackHandler, it loads _CurrentPage.Next, which is now
            // the error page.
            this.AddPageAfter(_CurrentPage.Value.PageLayoutDefinition.Name, errorPage);
            resultCallback.Invoke();

            // The ErrorMessage control is fetched from the controller only after resultCallback
            // has returned. A non-empty customErrorMsg takes the place of the message taken from
            // the response.
            IControl errorControl = this.Controller.GetControl("ErrorMessage");

            if (errorControl != null)
            {
                StaticTextBlock errorMsg = errorControl as StaticTextBlock;
                if (errorMsg != null && string.IsNullOrEmpty(customErrorMsg))
                {
                    errorMsg.SetLabelText(statusMessage);
                }
                else
                {
                    errorMsg.SetLabelText(customErrorMsg);
                }
            }
            else
            {
                Logger.Debug("MethodWidget :: LoadAbortOrErrorPageAfterReadFail : failed to load control.");
            }
        }

        /// <summary>
        /// Loads the error page after the current page, or the abort page if the write reported no error or warning.
        /// </summary>
        public void LoadAbortOrErrorPageAfterWriteFail(WriteResponse writeResponse, string customErrorMsg,string abortPage, string errorPage, LoadNextCallback resultCallback)
        {
            // Follows the same steps as the read variant, for WriteResponse and its ItemResult
            // entries.
            if (writeResponse == null || writeResponse.ResultCollection == null)
            {
                Logger.Error("MethodWidget :: LoadErrorWarningPage : read response is null");
                this.LoadAbortPage(resultCallback, abortPage);
                return;
            }

            ItemResult writeResult = writeResponse.ResultCollection.ToList().Where(RC => RC != null &&
                                                                              RC.StatusCode != null &&
                                                                              !string.IsNullOrEmpty(RC.StatusCode.Classification) &&
                                                                              (RC.StatusCode.Classification.ToLower().Equals("warning") ||
                                                                              RC.StatusCode.Classification.ToLower().Equals("error"))).FirstOrDefault();


            if (writeResult == null)
            {
                this.LoadAbortPage(resultCallback, abortPage);
                return;
            }
            
            string statusMessage = string.Empty;

            // The first item with a non-empty Message that is classified error or warning supplies
            // the text. It is translated through the resource provider when one is available.
            foreach (ItemResult itemResult in writeResponse.ResultCollection)
            {
                if (itemResult == null)
                {
                    Logger.Debug("MethodWidget :: LoadErrorWarningPage : Item result is null.");
                    continue;
                }
                else if (string.IsNullOrEmpty(itemResult.StatusCode.Message))
                {
                    Logger.Debug(string.Format("MethodWidget :: LoadErrorWarningPage : {0} status message is empty.", itemResult.Name));
                    continue;
                }

                string errorstatus  = itemResult.StatusCode.Classification;

                if (errorstatus.ToLower().Equals("error") || errorstatus.ToLower().Equals("warning"))
                {
                    if (this.Device == null || this.Device.ResourceProvider == null)
                    {
                        statusMessage = itemResult.StatusCode.Message;
                        Logger.Debug("MethodWidget :: LoadErrorWarningPage : Device or ResourceProvided is null.");
                        break;
                    }
                    
                    statusMessage = this.Device.ResourceProvider.GetString(itemResult.StatusCode.Message);
                    break;
                }
            }

            this.AddPageAfter(_CurrentPage.Value.PageLayoutDefinition.Name, errorPage);
            resultCallback.Invoke();

            IControl errorControl = this.Controller.GetControl("ErrorMessage");

            if (errorControl != null)
            {
                StaticTextBlock errorMsg = errorControl as StaticTextBlock;
                if (errorMsg != null && string.IsNullOrEmpty(customErrorMsg))
                {
                    errorMsg.SetLabelText(statusMessage);
                }
                else
                {
                    errorMsg.SetLabelText(customErrorMsg);
                }
            }
            else
            {
                Logger.Debug("MethodWidget :: LoadAbortOrErrorPageAfterWriteFail : failed to load control.");
            }
        }


        /// <summary>
        /// Loads the given errorPage layout directly with the given error message.
        /// </summary>
        /// <param name="errorMsg">Error message.</param>
        /// <param name="errorPage">Error page.</param>
        public void LoadErrorPage(string errorMsg, string errorPage, LoadNextCallback resultCallback)
        {
            // Inserts errorPage after the current page, runs resultCallback, and then writes
            // errorMsg into the ErrorMessage control. An empty errorMsg leaves the layout's own
            // text in place.
            this.AddPageAfter(_CurrentPage.Value.PageLayoutDefinition.Name, errorPage);
            resultCallback.Invoke();

            IControl control = this.Controller.GetControl("ErrorMessage");

            if (control != null)
            {
                StaticTextBlock errorMessage = control as StaticTextBlock;
                if (errorMessage != null && !string.IsNullOrEmpty(errorMsg))
                {
                    errorMessage.SetLabelText(errorMsg);
                }
            }
            else
            {
                Logger.Debug("MethodWidget :: LoadErrorPage : failed to load control.");
            }
        }

        /// <summary>
        /// Enables or disables Next, Back and the content area together, but not Cancel or Finish.
        /// Off the UI thread it re-posts itself to the dispatcher.
        /// </summary>
        public override void SetEnableState(bool state)
        {
            if (this.Dispatcher.CheckAccess())
            {
                this.btnNext.IsEnabled = this.btnBack.IsEnabled = this.WidgetPlaceHolder.IsEnabled = state;
            }
            else
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    this.SetEnableState(state);
                }));
            }
        }

        /// <summary>
        /// Removes all the pages and loads the given abort page.
        /// </summary>
        /// <param name="resultCallback">Callback once the abort page is loaded.</param>
        public void LoadAbortPage(LoadNextCallback resultCallback, string abortPage)
        {
            // Drops every page except the current one, appends the abort page with its configured
            // neighbours, and then hands control to resultCallback. With list A, B (current), C
            // and an abort page that has no neighbours, the list becomes B, Abort, so
            // LoadNextCallbackHandler shows Abort.
            this.RemoveAllPages();
            this.AddMethodPage(abortPage);
            resultCallback.Invoke();
        }

        private void NextClick(object sender, RoutedEventArgs e)
        {
            // Next is greyed out inside the posted action and stays that way until
            // LoadNextCallbackHandler re-enables it. This blocks a second click while the page's
            // OnNext work is running.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                this.btnNext.IsEnabled = false;

                if (_CurrentPage != null && _CurrentPage.Value != null && _CurrentPage.Value.Page != null)
                {
                    _CurrentPage.Value.Page.OnNext(new LoadNextCallback(LoadNextCallbackHandler));
                }
            }));
        }

        /// <summary>
        /// Called by a page when its OnNext work finishes, possibly from a worker thread. It moves
        /// to the node after the current one. If the list ends at the current page but the page
        /// configures a NextPage, that page is added first and then loaded.
        /// </summary>
        public void LoadNextCallbackHandler()
        {
            if (_IsMethodCancelled && !_ProcessingAbortMethods)
            {
                return;
            }

            DispatcherOperation operation = this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new Action(() =>
            {
                this.btnNext.IsEnabled = true;

                if (_CurrentPage != null && _CurrentPage.Next != null)
                {
                    this.Load(_CurrentPage.Next);
                }
                else if (_CurrentPage != null && _CurrentPage.Value != null && _CurrentPage.Value.PageDefinition != null && !string.IsNullOrEmpty(_CurrentPage.Value.PageDefinition.NextPage))
                {
                    this.AddMethodPage(_CurrentPage.Value.PageDefinition.NextPage);
                    this.Load(_CurrentPage.Next);
                }
                else
                {
                    Logger.Error("MethodWidget::LoadNextCallbackHandler: NextPage is not defined or PageList doesn't have NextPage");
                    return;
                }
            }));

            if (operation != null)
            {
                // Wait keeps the page's callback from returning until the next page has been
                // loaded on the dispatcher.
                operation.Wait();
            }
        }
        
        /// <summary>
        /// Runs the page's OnBack, adds its configured PreviousPage the way AddMethodPage places
        /// pages, and then loads the node before the current one. Nothing is loaded when there is
        /// no previous node or when cancellation has closed the gates.
        /// </summary>
        private void BackClick(object sender, RoutedEventArgs e)
        {
            if (_CurrentPage != null && _CurrentPage.Value != null && _CurrentPage.Value.Page != null)
            {
                _CurrentPage.Value.Page.OnBack();
            }

            if (_CurrentPage != null && _CurrentPage.Value != null && _CurrentPage.Value.PageDefinition != null && !string.IsNullOrEmpty(_CurrentPage.Value.PageDefinition.PreviousPage))
            {
                this.AddMethodPage(_CurrentPage.Value.PageDefinition.PreviousPage);
            }

            if (_CurrentPage == null || _CurrentPage.Previous == null)
            {
                Logger.Error("MethodWidget::BackClick: Previous is not defined or PageList doesn't have Previous");
                return;
            }

            if (_IsMethodCancelled && !_ProcessingAbortMethods)
            {
                return;
            }
            
            this.Load(_CurrentPage.Previous);
        }
        
        /// <summary>
        /// Runs the page's OnFinish first, then passes the current page object to the
        /// FinishMethodClicked subscribers.
        /// </summary>
        private void FinishClick(object sender, RoutedEventArgs e)
        {
            if (_CurrentPage != null && _CurrentPage.Value != null && _CurrentPage.Value.Page != null)
            {
                _CurrentPage.Value.Page.OnFinish();
            }

            if (_FinishMethodClicked != null)
            {
                _FinishMethodClicked(this, _CurrentPage.Value.Page);
            }
        }
        
        /// <summary>
        /// Freezes the content area, Next and Back, greys out Cancel, and cancels the controller's
        /// pending requests. It then asks the current page to cancel; the page answers through
        /// LoadCancelCallbackHandler.
        /// </summary>
        private void CancelClick(object sender, RoutedEventArgs e)
        {
            //Disable the content of the overlay.
            this.SetEnableState(false);
            this.SetActionButtonState(MethodPageButtonState.Cancel);

            if (this.Controller != null)
            {
                this.Controller.CancelRequests();
            }

            if (_CurrentPage != null && _CurrentPage.Value != null && _CurrentPage.Value.Page != null)
            {
                _CurrentPage.Value.Page.OnCancel(new LoadCancelCallback(LoadCancelCallbackHandler));
            }
        }

        /// <summary>
        /// With queued abort methods, cancellation runs them first, and ProcessAbortMethods shows
        /// the cancel page when the last one completes. Without any, the cancel page goes right
        /// after the current page and LoadLastPage shows it. Like LoadNextCallbackHandler, this
        /// blocks until the dispatcher has run the step.
        /// </summary>
        public void LoadCancelCallbackHandler()
        {
            DispatcherOperation operation = this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (_AbortMethodCollection.Count > 0)
                {
                    // _IsMethodCancelled is raised before the abort run. ProcessAbortMethod then
                    // sets _ProcessingAbortMethods, so abort pages can still be inserted.
                    _IsMethodCancelled = true;
                    // The callback is empty because ProcessAbortMethods itself shows the cancel
                    // page after the last abort method.
                    ProcessAbortMethods(delegate(bool methodCallback) { });
                }
                else
                {
                    MethodPageDefinition cancelPage = GetCancelPageDefinition();

                    if (cancelPage == null)
                    {
                        Logger.Error("MethodWidget::LoadCancelCallback:Failed to get cancel page definition from defintion, it is not defined for method");
                        return;
                    }

                    this.AddPageAfter(_CurrentPage.Value.PageLayoutDefinition.Name, cancelPage.Name);
                    this.LoadLastPage();
                    // Raised only after the insertion, because AddPageAfter returns without effect
                    // once _IsMethodCancelled is true. If the cancel page is not configured, the
                    // flag stays unset.
                    _IsMethodCancelled = true;
                }
            }));

            if (operation != null)
            {
                operation.Wait();
            }
        }

        /// <summary>
        /// gets the cancel page definition that is defined for the method.
        /// </summary>
        private MethodPageDefinition GetCancelPageDefinition()
        {
            // Searches the same first child that GetPageDefinition uses, but selects by the
            // IsCancelPage flag instead of by name. The first flagged page wins, and null is
            // returned when none is flagged.
            MethodPageDefinition cancelPage = null;

            IConfigurationElement pagesConfiguration = this.Definition.Children.FirstOrDefault();
            if (pagesConfiguration == null)
            {
                return cancelPage;
            }

            if (!(pagesConfiguration is MethodPagesDefinition))
            {
                Logger.Error("MethodWidget::LoadCancelCallbackHandler:Failed to load Cancel Page. Children is not a MethodPagesDefintion");
                return cancelPage;
            }

            MethodPagesDefinition methodPageList = pagesConfiguration as MethodPagesDefinition;
            if (methodPageList == null)
            {
                Logger.Error("MethodWidget::LoadCancelCallbackHandler:Failed to load Cancel Page. Unable to type cast ConfigurationElement to MethodPagesDefintion");
                return cancelPage;
            }

            cancelPage = methodPageList.Children.Where(PD => PD is MethodPageDefinition ? (PD as MethodPageDefinition).IsCancelPage : false).FirstOrDefault() as MethodPageDefinition;
            if (cancelPage == null)
            {
                Logger.Error("MethodWidget::LoadCancelCallbackHandler:Failed to load Cancel Page. CancelPage is not defined for the method");
                return cancelPage;
            }

            return cancelPage;
        }

        /// <summary>
        /// Programmatic Back: runs OnBack and loads the previous node. Unlike BackClick, it does
        /// not re-add the configured PreviousPage and does not check the cancel gate. It needs a
        /// current node.
        /// </summary>
        public void NavigateBack()
        {
            if (_CurrentPage != null && _CurrentPage.Value != null && _CurrentPage.Value.Page != null)
            {
                _CurrentPage.Value.Page.OnBack();
            }
            this.Load(_CurrentPage.Previous);
        }

        /// <summary>
        /// Adds the abort method name to list to invoke(Display) after current method processing is complete or when cancel is clicked.
        /// </summary>
        /// <param name="name">Abort method name.</param>
        public void AddAbortMethod(string name, bool hasGUI)
        {
            // Adding a name that is already queued only updates its hasGUI flag. It does not queue
            // the method twice.
            if (_AbortMethodCollection.ContainsKey(name))
            {
                _AbortMethodCollection[name] = hasGUI;
            }
            else
            {
                _AbortMethodCollection.Add(name, hasGUI);
            }
        }

        /// <summary>
        /// Removes the abort method name from the list
        /// </summary>
        /// <param name="name">Abort method name.</param>
        public void RemoveAbortMethod(string name)
        {
            // Removing a name that is not queued does nothing.
            if (_AbortMethodCollection.ContainsKey(name))
            {
                _AbortMethodCollection.Remove(name);
            }
        }

        /// <summary>
        /// Gets the current list of abort methods available in the list
        /// </summary>
        public Dictionary<string, bool> GetAbortMethodList()
        {
            // Returns the live dictionary, not a copy. Changes made by the caller affect which
            // abort methods run.
            return _AbortMethodCollection;
        }

        /// <summary>
        /// Executes the method to abort and callback once the execution of all the methods is completed.
        /// </summary>
        /// <param name="callback">Callback</param>
        public void ProcessAbortMethods(AbortMethodCallback callback)
        {
            // Runs abort methods one at a time. It takes the first key, runs it, and in the
            // completion removes that key and recurses while entries remain. When the last one
            // completes with true, both cancel flags are cleared and the cancel page is posted to
            // the dispatcher and shown. An empty collection does nothing, and callback is not
            // called.
            if (_AbortMethodCollection != null && _AbortMethodCollection.Count > 0)
            {
                string methodName = _AbortMethodCollection.Keys.First();
                bool hasGUI = _AbortMethodCollection[methodName];
                ProcessAbortMethod(methodName, hasGUI, delegate(bool resultCallback)
                {
                    if (_AbortMethodCollection != null)
                    {
                        _AbortMethodCollection.Remove(methodName);
                    }

                    // A false result stops the chain here, and the remaining entries wait for a
                    // later ProcessAbortMethods call. GUI abort methods report false as soon as
                    // their page is shown.
                    if (resultCallback)
                    {
                        if (_AbortMethodCollection.Count > 0)
                        {
                            // The recursive call returns before reaching the callback below. The
                            // caller's callback therefore fires once, at the call that ends the
                            // chain.
                            this.ProcessAbortMethods(callback);
                            return;
                        }
                        else
                        {
                            // The flags are cleared before the post, so AddPageAfter is not gated
                            // when the cancel page is inserted.
                            _ProcessingAbortMethods = false;
                            _IsMethodCancelled = false;

                            //Load the cancel page after navigating all the abort pages.
                            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, 
                                new Action(() =>
                                {
                                    MethodPageDefinition cancelPage = GetCancelPageDefinition();

                                    if (cancelPage == null)
                                    {
                                        Logger.Error("MethodWidget::ProcessAbortMethods:Failed to get cancel page definition from defintion, it is not defined for method");
                                        return;
                                    }

                                    this.AddPageAfter(_CurrentPage.Value.PageLayoutDefinition.Name, cancelPage.Name);

                                    this.LoadLastPage();
                                }));
                        }
                    }

                    // Reached after a false result or after the last method. The callback receives
                    // true in both cases.
                    callback(true);
                });
            }     
        }

        /// <summary>
        /// Executes the given method and calls the callback method.
        /// </summary>
        /// <param name="name">Abort method name.</param>
        /// <param name="callback">Callback.</param>
        public void ProcessAbortMethod(string name, bool hasGUI, AbortMethodCallback callback)
        {
            // An empty name does nothing. Otherwise _ProcessingAbortMethods is raised, so the
            // page-list and button gates stay open during cancellation.
            if (!string.IsNullOrEmpty(name))
            {
                _ProcessingAbortMethods = true;

                // A GUI abort method is a configured page. It is inserted after the current page
                // and loaded at once, and callback gets false so that the chain pauses while that
                // page is shown.
                if (hasGUI)
                {
                    this.AddPageAfter(_CurrentPage.Value.PageLayoutDefinition.Name, name);
                    this.Load(_CurrentPage.Next);
                    callback(false);
                }
                else
                {
                    // The non-GUI path builds an AbortMethodType instance from the controller and
                    // the logger, and runs ExecuteAbortMethod on a thread-pool thread. Each early
                    // return leaves callback uncalled, which ends the chain.
                    if (this.Device == null || this.Device.TypeLoader == null)
                    {
                        Logger.Error("MethodWidget::ProcessAbortMethods:Failed to process the abort methods, Device or TypeLoader is null");
                        return;
                    }

                    if (_MethodWidgetDefinition == null || string.IsNullOrEmpty(_MethodWidgetDefinition.AbortMethodType))
                    {
                        Logger.Error("MethodWidget::ProcessAbortMethods:Failed to process the abort methods, MethodWidgetDefinition or AbortMethodType is empty");
                        return;
                    }

                    System.Type type = this.Device.TypeLoader.LoadType(_MethodWidgetDefinition.AbortMethodType);

                    if (type == null)
                    {
                        Logger.Error(string.Format("MethodWidget::ProcessAbortMethods:Failed to initialize the type {0}", _MethodWidgetDefinition.AbortMethodType));
                        return;
                    }

                    // A new instance for each abort method replaces the previous one, and only the
                    // latest is disposed in Dispose.
                    _AbortMethod = Activator.CreateInstance(type, new object[] { Controller, Logger });

                    if (_AbortMethod == null)
                    {
                        Logger.Error("MethodWidget::ProcessAbortMethods:Failed to create instance of DTMAbortMethods");
                        return;
                    }

                    // An instance that is not an AbortMethod is never executed, and callback is
                    // not called for it.
                    if (_AbortMethod is AbortMethod)
                    {
                        ThreadPool.QueueUserWorkItem(delegate(object state)
                            {
                                (_AbortMethod as AbortMethod).ExecuteAbortMethod(_AbortMethod, name, delegate(bool resultCallback)
                                {
                                    // Completion is posted back to the dispatcher, so the
                                    // dictionary and page list are touched on the UI thread.
                                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                                    {
                                        if (_AbortMethodCollection != null)
                                        {
                                            // ProcessAbortMethods removes this name as well.
                                            // Dictionary.Remove on a missing key just returns
                                            // false.
                                            _AbortMethodCollection.Remove(name);
                                        }

                                        callback(true);
                                    }));
                                });
                            });
                    }
                }
            }
        }

        /// <summary>
        /// Removes the language and button subscriptions, disposes every page node and the last
        /// abort-method object, removes the controller from the device and drops all references.
        /// The control must not be navigated after this.
        /// </summary>
        protected override void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                if (this.Device != null && this.Device.ResourceProvider != null)
                {
                    // A new delegate over the same target and method compares equal to the one
                    // added in Initialize, so this removes that subscription.
                    this.Device.ResourceProvider.LanguageChanged -= new Localization.LanguageChangedDelegate(OnLanguageChanged);
                }

                if (btnBack != null)
                {
                    // The button handlers are detached in the same way, through delegate equality.
                    btnBack.Click -= new RoutedEventHandler(BackClick);
                }

                if (btnCancel != null)
                {
                    btnCancel.Click -= new RoutedEventHandler(CancelClick);
                }

                if (btnFinish != null)
                {
                    btnFinish.Click -= new RoutedEventHandler(FinishClick);
                }

                if (btnNext != null)
                {
                    btnNext.Click -= new RoutedEventHandler(NextClick);
                }

                if (_PageList != null)
                {
                    // Every node left in the list is disposed here, including the current page,
                    // which RemovePage and RemoveAllPages leave alone.
                    foreach (PageNode pageNode in _PageList)
                    {
                        if (pageNode != null)
                        {
                            pageNode.Dispose();
                        }
                    }

                    _PageList.Clear();
                    // _PageList is null afterwards, so page additions and loads must not run on
                    // this control after disposal.
                    _PageList = null;
                }

                if (_AbortMethod != null && _AbortMethod is AbortMethod)
                {
                    (_AbortMethod as AbortMethod).Dispose();
                    _AbortMethod = null;
                }

                if (_AbortMethodCollection != null)
                {
                    _AbortMethodCollection.Clear();
                    _AbortMethodCollection = null;
                }

                if (this.Controller != null)
                {
                    // The controller is removed from the device's widgets before the page content
                    // is cleared.
                    this.Device.RemoveWidget(this.Controller);
                }

                WidgetPlaceHolder.Content = null;

                if (this._CurrentPage != null)
                {
                    this._CurrentPage = null;
                }

                if (this._MethodCompletePage != null)
                {
                    this._MethodCompletePage = null;
                }

                if (this._MethodWidgetDefinition != null)
                {
                    this._MethodWidgetDefinition = null;
                }
            }

            // Base disposal runs last, after the pages and the controller have been released.
            base.Dispose(isDisposable);
        }
        #endregion public
    }
}
