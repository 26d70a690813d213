/*
 * A WPF control that shows the active booking file as a tree of ObjectViewModel nodes. When no
 * booking file is active, or it has no data, the tree shows a sample parsed from an embedded XML
 * resource instead. The constructor builds the root node and makes the control its own
 * DataContext, and once the control is loaded a background task loads the whole graph. Name
 * search, expand or collapse, and filed-fare loading all work on that same root. Building a path
 * from a node fills PropertyPath, and SubmitCommand wraps that path in a BookingFileBrowser tag
 * passed to SpeedListEditor.UpdateTextAction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using SmartButtons.Classes;
using SmartButtons.ProcessingLogic;
using SmartButtons.ViewModels;
using Fenvato.Smartpoint;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Controls;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.PNR;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.MvvmHelper;
using RelayCommand = SmartButtons.Classes.RelayCommand;
using Fenvato.TravelData;
using System.ComponentModel;
using System.Diagnostics;

namespace SmartButtons.Controls.MagicButtonsDialogs
{
    /// <summary>
    /// Interaction logic for BookingFileBrowserUC.xaml
    /// </summary>
    public partial class BookingFileBrowserUC : UserControl, INotifyPropertyChanged
    {
        #region Private fields

        private string _searchText = string.Empty;
        private ObjectViewModel _rootObject;

        /// <summary>
        /// Position within the lazy sequence of name matches; null means the next search starts
        /// again from the first match.
        /// </summary>
        private IEnumerator<ObjectViewModel> _matchingEnumerator;
        /// <summary>
        /// Last value set through LoadFfDetails, written into the submitted tag as
        /// LoadFiledFaresDetails.
        /// </summary>
        private bool _loadFfDetails;
        /// <summary>
        /// Set once filed-fare details have been loaded, or when the sample is shown, so that
        /// re-ticking the option does not retrieve again.
        /// </summary>
        private bool _ffDetailsLoaded;

        /// <summary>
        /// Object types for which children won't be loaded automatically
        /// </summary>
        private readonly Type[] _expandExcludedTypes = new Type[] { typeof(TimeSpan), typeof(DateTime), };

        /// <summary>
        /// Property names for which children won't be loaded automatically
        /// </summary>
        private readonly string[] _expandExcludedProperties = new string[] { "ConnectingFromSegment", "ConnectingToSegment", };
        #endregion

        #region Public properties

        public ICommand SubmitCommand { get; set; }
        public ICommand FindNextCommand { get; set; }
        public ICommand CopyPathToClipboardCommand { get; set; }
        public ICommand ExpandCollapseCommand { get; set; }
        /// <summary>
        /// Dotted path built by CopyPathToClipboardCommandExecuted and sent as the text of the
        /// submitted tag.
        /// </summary>
        public string PropertyPath { get; set; }
        public string VarName { get; set; }
        /// <summary>
        /// Chooses how collection items appear in the path: true gives the "Collection(Member)"
        /// form, false gives a numeric "[index]" form.
        /// </summary>
        public bool CanCollectionSelect { get; set; }
        public string BookingFileInfoLabel { get; } = "Below TreeView presents active BookingFile";
        bool _isWorking;
        public bool IsWorking { get { return _isWorking; } set { _isWorking = value; OnPropertyChanged(); } }
        /// <summary>
        /// The setter raises PropertyChanged, so bindings see each reset or restart of the search.
        /// </summary>
        public IEnumerator<ObjectViewModel> MatchingEnumerator
        {
            get { return _matchingEnumerator; }
            set
            {
                _matchingEnumerator = value;
                OnPropertyChanged();
            }
        }
        public string SearchText
        {
            get => _searchText;
            set
            {
                // An unchanged value is ignored, so setting the same text again does not move on
                // to the next match.
                if (value==_searchText) return;
                _searchText = value;
                // Discarding the enumerator makes PerformSearch rebuild the matches from the root
                // for the new text.
                MatchingEnumerator = null;
                PerformSearch();
            }
        }
        public bool RefreshBookingFile { get; set; }

        public bool LoadFfDetails
        {
            get => _loadFfDetails;
            set
            {
                _loadFfDetails = value;
                // Only turning the option on with details not yet loaded does any work; turning it
                // off just records the value.
                if (value && !_ffDetailsLoaded)
                {
                    //To avoid loading the FF details in case user has closed the window (which was resetting the value of checkbox back to false
                    var bf = _rootObject.Object as BookingFile;
                    // Nothing is retrieved when the root is not a BookingFile or already carries
                    // filed-fare details.
                    if (bf == null || BookingFileBrowser.HasFiledFareDetails(bf)) return;

                    var pnr = UIHelper.Instance.CurrentPnrViewerControl;
                    // Fare numbers come from the booking file of the current PNR viewer; with none
                    // there is nothing to ask for, so the method returns before IsWorking is set.
                    var fareNumbers = pnr?.BookingFile?.FiledFares.Select(a => a.Number).ToArray();
                    if (fareNumbers == null || !fareNumbers.Any()) return;

                    IsWorking = true;
                    // Retrieves the booking file again with the listed fare numbers, and the
                    // result replaces the whole tree.
                    bf = UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory.RetrieveCurrentBookingFile(new Collection<int>(fareNumbers));

                    _rootObject = new ObjectViewModel(bf) { IsExpanded = true, CanCopy = false };
                    ObjectGraphSource = new ReadOnlyCollection<ObjectViewModel>(new[] { _rootObject });
                    // Marked as loaded before the background load starts, so toggling again during
                    // the load cannot start a second retrieval.
                    _ffDetailsLoaded = true;

                    var t = Task.Factory.StartNew(() => { LoadAllChildren(_rootObject); });

                    UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons message", new List<string>{ "FiledFare(s) details have been loaded for current BookingFile object"}, MessageBoxImage.Asterisk);
                    // The message box is shown while children load in the background, and
                    // IsWorking is cleared only after that load task ends.
                    t.WaitWithPumping();
                    IsWorking = false;
                }
            }
        }
        public ReadOnlyCollection<ObjectViewModel> ObjectGraphSource
        {
            get => _objectGraphSource;
            private set
            {
                _objectGraphSource = value;
                OnPropertyChanged();
            }
        }
        #endregion
        #region Constructor

        public BookingFileBrowserUC()
        {
            this.SubmitCommand = new RelayCommand(this.SubmitCommandExecuted);
            this.CopyPathToClipboardCommand = new RelayCommand(this.CopyPathToClipboardCommandExecuted);
            this.FindNextCommand = new RelayCommand(this.FindNextCommandExecuted);
            this.ExpandCollapseCommand = new RelayCommand(this.ExpandCollapseCommandExecuted);

            // Without a current PNR, no booking file is asked for, and the sample path below is
            // taken.
            var bf = PnrHelper.Instance.Core.CurrentPnr == null ? null : PnrHelper.Instance.GetCurrentBookingFile(UIHelper.Instance.CurrentTEControl.Connection);
            if (bf == null || bf.BookingFileContainsNoData)
            {
                bf = GetSampleBookingFile();
                BookingFileInfoLabel = "No active BookingFile found - presenting SAMPLE BookingFile";
                // The sample needs no filed-fare retrieval, so LoadFfDetails is blocked for it.
                _ffDetailsLoaded = true;

            }
            _rootObject = new ObjectViewModel(bf) { IsExpanded = true, CanCopy = false };
            ObjectGraphSource = new ReadOnlyCollection<ObjectViewModel>(new[] { _rootObject });
            // Set before InitializeComponent so that XAML bindings resolve against this control's
            // own properties.
            DataContext = this;

            try
            {
                InitializeComponent();
            }
            catch (Exception)
            {
                // An exception from InitializeComponent is swallowed only while a debugger is
                // attached; otherwise it is rethrown.
                if (!Debugger.IsAttached) throw;
            }

            Loaded +=
                (sender, args) =>
                {
                    Keyboard.Focus(SearchTextBox);
                    // Loading of the full graph starts only once the control is loaded, and it
                    // runs off the UI thread.
                    Task.Factory.StartNew(() => { LoadAllChildren(_rootObject); });
                };
        }
        #endregion Constructor


        #region Private methods

        /// <summary>
        /// Recursively loads every descendant so the tree and search can reach the whole graph.
        /// DoEvents runs at each level.
        /// </summary>
        private void LoadAllChildren(ObjectViewModel objectVm)
        {
            CoreHelper.Instance.DoEvents();

            foreach (var child in objectVm.Children)
            {
                // Skips null values, values whose exact type is excluded, excluded property names
                // and nodes whose object already appears among their ancestors. Without the
                // ancestor check, a cyclic graph would recurse without end.
                if (child.Object == null || _expandExcludedTypes.Any(a => child.Object.GetType() == a) || _expandExcludedProperties.Any(a => a == child.Name) || IsLoopReference(child)) continue;

                child.LoadChildren();
                if (child.Children != null && child.Children.Any())
                {
                    LoadAllChildren(child);
                }
            }
        }
        private void ExpandCollapseCommandExecuted(object obj)
        {
            // The command parameter must be a boxed bool; any other value makes the cast throw.
            var expand = (bool)obj;
            IsWorking = true;
            Task.Factory.StartNew(() =>
            {
                ExpandAll(_rootObject, expand);
                // The root is kept expanded whatever the choice, so a collapse still leaves the
                // first level visible.
                _rootObject.IsExpanded = true;
                IsWorking = false;
            });
        }

        /// <summary>
        /// Applies the same skip rules as LoadAllChildren, so excluded and looping nodes keep their
        /// state, and it only visits children that are already loaded.
        /// </summary>
        private void ExpandAll(ObjectViewModel objectVm, bool expand)
        {
            CoreHelper.Instance.DoEvents();

            foreach (var child in objectVm.Children)
            {
                if (child.Object == null || _expandExcludedTypes.Any(a => child.Object.GetType() == a) || _expandExcludedProperties.Any(a => a == child.Name) || IsLoopReference(child)) continue;

                child.IsExpanded = expand;
                if (child.Children != null && child.Children.Any())
                {
                    ExpandAll(child, expand);
                }
            }
        }
        /// <summary>
        /// Walks the Parent chain up to the root and reports true when an ancestor holds an object
        /// equal by == to this node's object.
        /// </summary>
        private bool IsLoopReference(ObjectViewModel objectViewModel)
        {
            for (var p = objectViewModel.Parent;p != null;p = p.Parent)
            {
                if (objectViewModel.Object == p.Object)
                {
                    return true;
                }
            }
            return false;
        }

        private void FindNextCommandExecuted(object obj)
        {
            PerformSearch();
        }
        private void CopyPathToClipboardCommandExecuted(object obj)
        {
            if (!(obj is ObjectViewModel objectVm)) return;

            // The list starts at the chosen node and gains each ancestor, giving leaf-to-root
            // order before the reverse.
            var pathList = new List<ObjectViewModel> { objectVm };

            //Traverse the parent until root is reached
            for (var parent = objectVm.Parent; parent != null; parent = parent.Parent) pathList.Add(parent);

            pathList.Reverse();
            pathList = pathList.Skip(1).ToList();   //Ignore the Root property which is defaulted to BookingFile in our implementation and hence not needed in path

            ObjectViewModel collectionObject = null;
            var output = string.Empty;

            for (var i = 0; i < pathList.Count; i++)
            {
                //Detect the collection in the nodes
                var currentNode = pathList[i];
                // Remembers the nearest collection seen so far; an item of it shows up as the next
                // node with an empty name.
                if (currentNode.Object is IEnumerable) collectionObject = currentNode;

                // Trace for root > Segments > (item) > Carrier. With CanCollectionSelect off, the
                // item is at index 0 and the output is "Segments[0].Carrier". With it on, the
                // output is "Segments(Carrier)".
                if (string.IsNullOrEmpty(currentNode.Name) && collectionObject != null)
                {
                    if (CanCollectionSelect)
                    {
                        // The helper advances i past every node it consumes, and here it consumes
                        // the rest of the path, so the outer loop then ends.
                        var collectionItemXpath = GenerateCollectionItemXpath(pathList, collectionObject, ref i);
                        output = output.TrimEnd('.') + "(" + collectionItemXpath.TrimEnd('.') + ").";
                    }
                    else
                    {
                        var collection = (collectionObject.Object as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
                        // Finds the item by Equals in a list copy of the collection; an item that
                        // is not found gives -1.
                        int index = collection.IndexOf(currentNode.Object);
                        output = output.TrimEnd('.') + $"[{index}].";
                    }

                    continue;
                }

                output = output + currentNode.Name + ".";
            }

            // Removes the trailing dot; raising PropertyChanged by hand lets bindings show the new
            // path.
            output = output.Trim('.');
            PropertyPath = output;
            OnPropertyChanged(nameof(PropertyPath));
        }

        /// <summary>
        /// Starting at vmList[i], appends each remaining node name followed by a dot. A nested
        /// enumerable node recurses and is written as "Name(inner)". The result is trimmed of dots
        /// at both ends, so for an item node with an empty name followed by Carrier it goes
        /// ".Carrier." to "Carrier".
        /// </summary>
        private string GenerateCollectionItemXpath(IReadOnlyList<ObjectViewModel> vmList, ObjectViewModel currentCollectionObject, ref int i)
        {
            if (currentCollectionObject == null) return string.Empty;

            string xpath = string.Empty;

            if (i >= vmList.Count) return string.Empty;
            // The update step reads vmList[i] again, so the break at the end of the body must run
            // first once i reaches Count, or the index would be out of range.
            for (var currentNode = vmList[i]; currentNode != null; currentNode = vmList[i])
            {
                //Increment the counter
                i += 1;

                //If we have another collection then we use recursively to extract the nested collection
                if (currentNode.Object != null && Helper.IsEnumerableType(currentNode.Object.GetType()))
                {
                    // The nested call continues with the shared counter, so nodes it consumes are
                    // not appended again here.
                    var childCollectionElement = GenerateCollectionItemXpath(vmList, currentNode, ref i);
                    xpath = xpath + currentNode.Name + "(" + childCollectionElement + ")";
                }
                else
                {
                    xpath = xpath + currentNode.Name + ".";
                }

                if (i >= vmList.Count) break;
            }

            return xpath.Trim('.') ?? "";
        }
        /// <summary>
        /// Produces text such as &lt;BookingFileBrowser VarName ="x" RefreshBookingFile="True"
        /// LoadFiledFaresDetails="False"&gt;Segments[0].Carrier&lt;/BookingFileBrowser&gt;, with
        /// the bools in .NET's True or False form, and then closes the host window.
        /// </summary>
        private void SubmitCommandExecuted(object obj)
        {
            var refreshString = $" RefreshBookingFile=\"{RefreshBookingFile}\"";
            var ffString = $" LoadFiledFaresDetails=\"{_loadFfDetails}\"";
            var attributeString = "VarName =\"" + VarName + "\"" + refreshString + ffString;
            SpeedListEditor.UpdateTextAction.Invoke("<BookingFileBrowser " + attributeString + ">" + PropertyPath + "</BookingFileBrowser>");
            Window.GetWindow(this)?.Close();
        }

        /// <summary>
        /// Returns null when the embedded resource is missing, or when the parser type or method
        /// cannot be found by reflection.
        /// </summary>
        private BookingFile GetSampleBookingFile()
        {
            XmlDocument doc = new XmlDocument();

            string resourceName = "SmartButtons." + "PNRBFManagement_PNRBFRetrieve.xml";

            XmlNode node;
            using (Stream stm = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                if (stm == null) return null;

                using (StreamReader sr = new StreamReader(stm))
                {
                    string str = sr.ReadToEnd();
                    // With no resolver, LoadXml does not fetch external DTDs or entities named in
                    // the sample.
                    doc.XmlResolver = null;
                    doc.LoadXml(str);
                }
            }

            //this is a temp fix as unfortunately SmackAPI throws internal exceptions when we wish to parse TravelData's BF object (that happens for sample xml only)
            var bfcType = typeof(BookingFile).Assembly.GetType("Fenvato.TravelData.Factory.Galileo.BookingFileRetrievalHelper");
            var retrieveMethod = bfcType?.GetMethod("ParseBookingFileResponse", BindingFlags.Static | BindingFlags.NonPublic);
            node = doc.FirstChild;
            // Passes the document's first node and false to the static non-public parser and keeps
            // the result only if it is a BookingFile.
            var objBookingFile = retrieveMethod?.Invoke(null, new object[] { node, false });

            return objBookingFile as BookingFile;
        }
        private void TreeViewSelectedItemChanged(object sender, RoutedEventArgs e)
        {
            TreeViewItem tvi = sender as TreeViewItem;
            if (tvi == null)
                return;
            tvi.BringIntoView();
            // Marking the routed event handled stops it bubbling to ancestor TreeViewItems, which
            // would otherwise scroll themselves into view as well.
            e.Handled = true;
        }

        /// <summary>
        /// This method expands all the parents of the matching IContainObjectGraphs. 
        /// </summary>
        private void PerformSearch()
        {
            // Tries to advance to the next match; when there is no enumerator, it is exhausted or
            // it yields null, the search restarts from the first match, so repeated Find Next
            // wraps around.
            if (_matchingEnumerator == null || !_matchingEnumerator.MoveNext() || _matchingEnumerator?.Current == null)
                VerifyMatchingEnumerator();

            var match = _matchingEnumerator?.Current;
            if (match == null)
            {
                MatchingEnumerator = null;
                return;
            }

            // Only the direct parent is expanded before the match is selected.
            if (match.Parent != null) match.Parent.IsExpanded = true;
            match.IsSelected = true;
        }

        /// <summary>
        /// Verify that the MatchingEnumerator isn't null and that it has a current value.  If the
        /// MatchingEnumerator has reached its end or never had a value in the first place then
        /// it will start over again from the first matching node.
        /// </summary>
        private void VerifyMatchingEnumerator()
        {
            // Builds a fresh lazy sequence from the root and leaves the enumerator on the first
            // match, or null when nothing matches.
            var matches = FindMatches(_searchText, _rootObject);

            MatchingEnumerator = matches.GetEnumerator();

            if (!_matchingEnumerator.MoveNext())
                MatchingEnumerator = null;
        }

        /// <summary>
        /// Performs a simple depth-first pre-order search for IContainObjectGraphs that
        /// have a name containing the requested search text.  
        /// In this example IContainObjectGraph has a Children property that might be filled with other IContainObjectGraphs, like a tree control.
        /// Because the search is depth-first pre-order, matches will be returned with highest precidence given 
        /// to the items closest to the root instead of the children of the first item at the root.
        /// </summary>
        /// <param name="searchText"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        private IEnumerable<ObjectViewModel> FindMatches(string searchText, ObjectViewModel obj)
        {
            // Yields a node before its children, and the recursion is lazy, so each call to
            // MoveNext walks only as far as the next match.
            if (obj.NameContainsText(searchText))
                yield return obj;
            if (obj.Children == null)
                yield break;
            foreach (var child in obj.Children)
                foreach (var match in FindMatches(searchText, child))
                    yield return match;
        }
        private ReadOnlyCollection<ObjectViewModel> _objectGraphSource;

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters can call this without
        /// arguments.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
