using System;
using System.Collections.Generic;
using System.Linq;

using CalriNia.ARES.Runtime.GlobalGUI.GUIElements;

using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.UserInterface;
using CalriNia.VeldeLin.Utilities;
using UnityEngine;
using UtilityBox;

namespace CalriNia.ARES.Systems.FileBrowser
{
    /// <summary>
    /// Sorting method for ARES.
    /// Settings:
    ///  _sortNameListArrows: Needs to have two game objects added in unity. An up and down arrow, the up arrow is the first index (0).
    ///  _sortTypeListArrows: Needs to have two game objects added in unity. An up and down arrow, the up arrow is the first index (0).
    ///  _sortSizeListArrows: Needs to have two game objects added in unity. An up and down arrow, the up arrow is the first index (0).
    ///  _sortDateListArrows: Needs to have two game objects added in unity. An up and down arrow, the up arrow is the first index (0).
    /// </summary>
    public class  FileBrowserSorting : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] _sortNameListArrows = new GameObject[2];

        [SerializeField]
        private GameObject[] _sortTypeListArrows = new GameObject[2];

        [SerializeField]
        private GameObject[] _sortSizeListArrows = new GameObject[2];

        [SerializeField]
        private GameObject[] _sortDateListArrows = new GameObject[2];
         
        [SerializeField]
        private CalriNiaAction _sortByNameButton;

        [SerializeField]
        private  CalriNiaAction _sortByTypeButton;

         [SerializeField]
        private CalriNiaAction _sortBySizeButton;

         [SerializeField]
        private CalriNiaAction _sortByDateButton;

        [SerializeField]
        private InteractableEnabler _interactableEnabler;

        private string _currentPath;
        /// <summary>
        /// Each direction flag is forced to true on the first press of its column and flips on
        /// every repeated press. The sort methods read only these flags, never _currentSort.
        /// </summary>
        private bool _isSortAtoZ = true;
        private bool _isSortDateDescending = true;
        private bool _isSortSizeDescending = true;
        private bool _isSortTypeDescending = true;

        /// <summary>
        /// Defaults to Name, the first enum value, so the first load is sorted by name with
        /// _isSortAtoZ true before any button is pressed.
        /// </summary>
        private SortType _currentSort;

        /// <summary>
        /// _currentFilteredList holds what the scroll list shows: one group followed by the other,
        /// in the order each sort method chooses. AddToList may replace this list with a freshly
        /// sorted one, so its instance can change between sorts.
        /// </summary>
        private List<FileBrowserListItemContainer> _currentFiles = new List<FileBrowserListItemContainer>();
        private List<FileBrowserListItemContainer> _currentFolders = new List<FileBrowserListItemContainer>();
        private List<FileBrowserListItemContainer> _currentFilteredList = new List<FileBrowserListItemContainer>();

        
        private FileBrowserGuiElement _fileBrowserList;

        public enum SortType
        {
            Name, Type, Size, Date
        }

        private void Start()
        {
            // The sort buttons stay disabled until the browser reports a ready load, so no sort
            // can be triggered before content has arrived.
            if (_interactableEnabler != null)
            {
                _interactableEnabler.EnableInteractables(false);
            }
             
            // This component must sit on the same GameObject as FileBrowserGuiElement. Otherwise
            // the subscription is skipped and a sort press reaches ResetScrollList with a null
            // _fileBrowserList.
            _fileBrowserList = GetComponent<FileBrowserGuiElement>();
            if (_fileBrowserList != null)
            {
                _fileBrowserList.OneFileLoadedAndReady += FileBrowserList_OneFilesLoadedAndReady;
            }

            SetButtonActions();
        }

        /// <summary>
        /// Sets all the button actions.
        /// </summary>
        private void SetButtonActions()
        {
            _sortByNameButton.SetAction(OnSortAlphabeticallyPressed);
            _sortByTypeButton.SetAction(OnSortByTypePressed);
            _sortBySizeButton.SetAction(OnSortBySizePressed);
            _sortByDateButton.SetAction(OnSortByDatePressed);
        }

        /// <summary>
        /// Every time the file browser has loaded it will call this function.
        /// </summary>
        private void FileBrowserList_OneFilesLoadedAndReady(bool isLoadedAndReady, List<FileBrowserListItemContainer> sentContent)
        {
            if (isLoadedAndReady)
            {
                // A null payload keeps the previous files and folders and only reapplies the
                // current sort to them.
                if (sentContent != null)
                {
                    // Folders and files are kept apart so every sort can list one group completely
                    // before the other.
                    _currentFiles = GetFiles(sentContent);
                    _currentFolders = GetFolders(sentContent);
                }

                // Reapplies the active column and direction without toggling, so a reload keeps
                // the order the user last chose.
                switch (_currentSort)
                {
                    case SortType.Name:
                    {
                        SortAlphabetically();
                        break;
                    }
                    case SortType.Type:
                    {
                        SortByType();
                        break;
                    }
                    case SortType.Size:
                    {
                        SortBySize();
                        break;
                    }
                    case SortType.Date:
                    {
                        SortByDate();
                        break;
                    }
                    default:
                        // Reached only for a SortType value outside the four names, for example
                        // one cast from an int.
                        throw new ArgumentOutOfRangeException();
                }
            }

            // Runs for both outcomes, so a load that is not ready also disables the sort buttons
            // until the next ready load.
            if (_interactableEnabler != null)
            {
                _interactableEnabler.EnableInteractables(isLoadedAndReady);
            }
        }

        ///  The boolean is switched and if it is different from the last it will be listed as Z-A, and the opposite direction for A-Z.
        public void OnSortAlphabeticallyPressed()
        {
            // Coming from another column resets the flag to false, so the toggle below always
            // gives true (A-Z) on the first Name press. Repeated presses then alternate.
            if (_currentSort != SortType.Name)
            {
                _isSortAtoZ = false;
            }

            _isSortAtoZ = !_isSortAtoZ;

            SortAlphabetically();
            // Set after sorting because the check above compares against the column that was
            // active before this press.
            _currentSort = SortType.Name;
        }

        /// <summary>
        /// Controlls the type of sorting to be used when user wants to sort by name.
        /// </summary>
        private void SortAlphabetically()
        {
            if (_isSortAtoZ)
            {
                SortAtoZ();
            }
            else
            {
                SortZtoA();
            }

            // Only one column shows an arrow at a time. The other three are hidden before the
            // active column's arrow is set.
            SortVisualArrowSateUpdated(false, false, _sortTypeListArrows);
            SortVisualArrowSateUpdated(false, false, _sortSizeListArrows);
            SortVisualArrowSateUpdated(false, false, _sortDateListArrows);

            SortVisualArrowSateUpdated(true, _isSortAtoZ, _sortNameListArrows);
        }

        /// <summary>
        /// Sorts the container list in alpabetical order A-Z
        /// </summary>
        private void SortAtoZ()
        {
            // The list must be emptied first. AddToList appends when it already has items, so
            // stale entries would otherwise stay in front.
            if (!_currentFilteredList.IsNullOrEmptyList())
            {
                _currentFilteredList.Clear();
            }
 
            // Folders come first, then files. Each group is ordered by DisplayName with the
            // default string comparer.
            List<FileBrowserListItemContainer> foldersSorted = _currentFolders.OrderBy(x => x.FileIOElement.DisplayName).ToList();
            AddToList(foldersSorted);

            List<FileBrowserListItemContainer> filesSorted = _currentFiles.OrderBy(x => x.FileIOElement.DisplayName).ToList();
            AddToList(filesSorted);

            ResetScrollList(_currentFilteredList);
        }

        /// <summary>
        /// Sorts the container list in descending order Z-A.
        /// </summary>
        private void SortZtoA()
        {
            if (!_currentFilteredList.IsNullOrEmptyList())
            {
                _currentFilteredList.Clear();
            }
 
            List<FileBrowserListItemContainer> foldersSorted = _currentFiles.OrderByDescending(x => x.FileIOElement.DisplayName).ToList();
            AddToList(foldersSorted);

            List<FileBrowserListItemContainer> filesSorted = _currentFolders.OrderByDescending(x => x.FileIOElement.DisplayName).ToList();
            AddToList(filesSorted);

            ResetScrollList(_currentFilteredList);
        }

        /// <summary>
        ///  The boolean is switched and if it is different from the last it will be listed as descending Z-A, and the opposite direction for ascending A-Z.
        /// </summary>
        public void OnSortBySizePressed()
        {
            // The first Size press after another column always sets the flag to true. Later
            // presses alternate between the two size orders.
            if (_currentSort != SortType.Size)
            {
                _isSortSizeDescending = false;
            }

            _isSortSizeDescending = !_isSortSizeDescending;

            SortBySize();
            _currentSort = SortType.Size;
        }

        /// <summary>
        /// Controlls the type of sorting to be used when user wants to sort by file size.
        /// </summary>
        private void SortBySize()
        {
            if (_isSortSizeDescending)
            {
                SortBySizeAscending();
            }
            else
            {
                SortBySizeDescending();
            }

            SortVisualArrowSateUpdated(false, false, _sortNameListArrows);
            SortVisualArrowSateUpdated(false, false, _sortTypeListArrows);
            SortVisualArrowSateUpdated(false, false, _sortDateListArrows);

            SortVisualArrowSateUpdated(true, _isSortSizeDescending, _sortSizeListArrows);
        }

        /// <summary>
        /// Sorts the container list in ascending order by file size lowest to heighest.
        /// The folders will be sorted in A-Z order if it has the same size as another container.
        /// </summary>
        private void SortBySizeAscending()
        {
            if (!_currentFilteredList.IsNullOrEmptyList())
            {
                _currentFilteredList.Clear();
            }
         
            // Folders have no size key here. They are ordered by DisplayName and listed before the
            // files.
            List<FileBrowserListItemContainer> foldersSorted = _currentFolders.OrderBy(x => x.FileIOElement.DisplayName).ToList();
            AddToList(foldersSorted);

            List<FileBrowserListItemContainer> filesSorted =  _currentFiles.OrderBy(x => x.FileSize).ToList();
            AddToList(filesSorted);

            ResetScrollList(_currentFilteredList);
        }

        /// <summary>
        /// Sorts the container list in ascending order by file size heighest to lowest.
        /// The folders will be sorted in A-Z order if it has the same size as another container.
        /// </summary>
        private void SortBySizeDescending()
        {
            if (!_currentFilteredList.IsNullOrEmptyList())
            {
                _currentFilteredList.Clear();
            }

            List<FileBrowserListItemContainer> filesSorted = _currentFiles.OrderByDescending(x => x.FileSize).ToList();
            AddToList(filesSorted);

            List<FileBrowserListItemContainer> foldersSorted = _currentFolders.OrderByDescending(x => x.FileIOElement.DisplayName).ToList();
            AddToList(foldersSorted);

            ResetScrollList(_currentFilteredList);
        }

        /// <summary>
        ///  The boolean is switched and if it is different from the last it will be listed as ascending, and the opposite direction for descending.
        /// </summary>
        public void OnSortByTypePressed()
        {
            // As with the other columns, the first Type press after a different column always sets
            // the flag to true.
            if (_currentSort != SortType.Type)
            {
                _isSortTypeDescending = false;
            }

            _isSortTypeDescending = !_isSortTypeDescending;
            SortByType();
            _currentSort = SortType.Type;
        }

        /// <summary>
        /// Controlls the type of sorting to be used when user wants to sort by file type.
        /// </summary>
        private void SortByType()
        {
            if (_isSortTypeDescending)
            {
                SortByTypeAscending();
            }
            else
            {
                SortByTypeDescending();
            }

            SortVisualArrowSateUpdated(false, false, _sortNameListArrows);
            SortVisualArrowSateUpdated(true, _isSortTypeDescending, _sortTypeListArrows);
            SortVisualArrowSateUpdated(false, false, _sortDateListArrows);
            SortVisualArrowSateUpdated(false, false, _sortSizeListArrows);
        }

        /// <summary>
        /// Sorts the container list in ascending order by file type lowest to heighest.
        /// The folders will be sorted in A-Z order if it has the same size as another container.
        /// </summary>
        private void SortByTypeAscending()
        {
            if (!_currentFilteredList.IsNullOrEmptyList())
            {
                _currentFilteredList.Clear();
            }

            List<FileBrowserListItemContainer> foldersSorted = _currentFolders.OrderBy(x => x.FileIOElement.DisplayName).ToList();
            AddToList(foldersSorted);

            // Files with the same FileExtension keep their incoming order, because OrderBy is a
            // stable sort.
            List<FileBrowserListItemContainer> filesSorted = _currentFiles.OrderBy(x => x.FileExtension).ToList();
            AddToList(filesSorted);

            ResetScrollList(_currentFilteredList);
        }

        /// <summary>
        /// Sorts the container list in descending order by file type heighest to lowest.
        /// The folders will be sorted in A-Z order if it has the same size as another container.
        /// </summary>
        private void SortByTypeDescending()
        {
            if (!_currentFilteredList.IsNullOrEmptyList())
            {
                _currentFilteredList.Clear();
            }
            
            List<FileBrowserListItemContainer> foldersSorted = _currentFolders.OrderByDescending(x => x.FileIOElement.DisplayName).ToList();
            AddToList(foldersSorted);

            List<FileBrowserListItemContainer> filesSorted = _currentFiles.OrderByDescending(x => x.FileExtension).ToList();
            AddToList(filesSorted);

            ResetScrollList(_currentFilteredList);
        }

        /// <summary>
        ///  The boolean is switched and if it is different from the last it will be listed as ascending, and the opposite direction for descending.
        /// </summary>
        public void OnSortByDatePressed()
        {
            // As with the other columns, the first Date press after a different column always sets
            // the flag to true.
            if (_currentSort != SortType.Date)
            {
                _isSortDateDescending = false;
            }
            _isSortDateDescending = !_isSortDateDescending;
            SortByDate();
            _currentSort = SortType.Date;
        }

        /// <summary>
        /// Controlls the type of sorting to be used when user wants to sort by file date.
        /// </summary>
        private void SortByDate()
        {
            if (_isSortDateDescending)
            {
                SortByDateAscending();
            }
            else
            {
                SortByDateDescending();
            }

            SortVisualArrowSateUpdated(false, false, _sortNameListArrows);
            SortVisualArrowSateUpdated(false, false, _sortTypeListArrows);
            SortVisualArrowSateUpdated(true, _isSortDateDescending, _sortDateListArrows);
            SortVisualArrowSateUpdated(false, false, _sortSizeListArrows);
        }

        /// <summary>
        /// Sorts the container list in ascending order by file date.
        /// The folders will be sorted in A-Z order if it has the same size as another container.
        /// </summary>
        private void SortByDateAscending()
        {
            if (!_currentFilteredList.IsNullOrEmptyList())
            {
                _currentFilteredList.Clear();
            }

            // Date is the one key applied to folders as well as files. Folders are still listed
            // before the files.
            List<FileBrowserListItemContainer> foldersSorted = _currentFolders.OrderBy(x => x.FileDate).ToList();
            AddToList(foldersSorted);

            List<FileBrowserListItemContainer> filesSorted = _currentFiles.OrderBy(x => x.FileDate).ToList();
            AddToList(filesSorted);


            ResetScrollList(_currentFilteredList);
        }

        /// <summary>
        /// Sorts the container list in descending order by file date.
        /// The folders will be sorted in A-Z order if it has the same size as another container.
        /// </summary>
        private void SortByDateDescending()
        {
            if (!_currentFilteredList.IsNullOrEmptyList())
            {
                _currentFilteredList.Clear();
            }

            List<FileBrowserListItemContainer> foldersSorted = _currentFolders.OrderByDescending(x => x.FileDate).ToList();
            AddToList(foldersSorted);

            List<FileBrowserListItemContainer> filesSorted = _currentFiles.OrderByDescending(x => x.FileDate).ToList();
            AddToList(filesSorted);


            ResetScrollList(_currentFilteredList);
        }

        /// <summary>
        /// Resets the file browsers list and updates it a the new sorted list.
        /// </summary>
        private void ResetScrollList(List<FileBrowserListItemContainer> sendList)
        {
            _fileBrowserList.ResetScrollList(sendList);
        }

        /// <summary>
        /// Updates the visual arrows to indicate what the sorting direction is going.
        /// </summary>
        private void SortVisualArrowSateUpdated(bool isActive, bool isUp, GameObject[] objectList)
        {
            // A null array, an empty one, or one that is not exactly two long is skipped, so that
            // column just shows no arrows.
            if (objectList.IsNullOrEmptyList() || objectList.Length != 2)
            {
                return;
            }

            // Index 0 is the up arrow. When isActive is false, both arrows are hidden whatever
            // isUp says.
            objectList[0].SetActive(isUp && isActive);
            objectList[1].SetActive(!isUp && isActive);
        }

        /// <summary>
        /// Returns only folders as a new list
        /// </summary>
        private List<FileBrowserListItemContainer> GetFolders(List<FileBrowserListItemContainer> sentContent)
        {
            // The parent-folder entry is left out of the folders that get sorted.
            return sentContent.Where(x => x.fileCategory == VeldeLin.Utilities.FileUtils.FileCategory.Folder && x.IsParentFolder == false).ToList();
        }

        /// <summary>
        /// returns only files as a new list
        /// </summary>
        private List<FileBrowserListItemContainer> GetFiles(List<FileBrowserListItemContainer> sentContent)
        {
            // Everything outside the Folder category counts as a file, whatever its other category
            // is.
            return sentContent.Where(x => x.fileCategory != VeldeLin.Utilities.FileUtils.FileCategory.Folder).ToList();
        }

        /// <summary>
        /// Returns only the parent folder as a new list
        /// </summary>
        private List<FileBrowserListItemContainer> GetParentFolder(List<FileBrowserListItemContainer> sentContent)
        {
            return sentContent.Where(x => x.fileCategory == VeldeLin.Utilities.FileUtils.FileCategory.Folder && x.IsParentFolder).ToList();
        }

        /// <summary>
        /// Only adds to the list if the list that was sent has valid content or if the list it is added to is empty.
        /// </summary>
        private void AddToList(List<FileBrowserListItemContainer> sentList)
        {
            // When the target is empty, it takes the sent list instance itself instead of copying
            // it, and later AddRange calls grow that instance. Every caller builds the sent list
            // with ToList, so _currentFiles and _currentFolders are not touched.
            if (_currentFilteredList.IsNullOrEmptyList())
            {
                // Null or empty inputs add nothing, so two empty groups leave an empty list for
                // ResetScrollList.
                if (!sentList.IsNullOrEmptyList())
                {
                    _currentFilteredList = sentList; 
                }
            }
            else if (!sentList.IsNullOrEmptyList())
            {
                _currentFilteredList.AddRange(sentList);
            }
        }
    }
}
