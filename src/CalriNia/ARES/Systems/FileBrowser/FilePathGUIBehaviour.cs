using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.FileIOService;
using UnityEngine;

namespace CalriNia.ARES.Systems.FileBrowser
{
    /// <summary>
    /// The file path GUI behaviour.
    /// </summary>
    public class FilePathGUIBehaviour : MonoBehaviour
    {
        /// <summary>
        /// The file path part prefab. Used for each "part" a file path folder is.
        /// </summary>
        public GameObject PathPartPrefab;
        
        /// <summary>
        /// The file path seperator prefab. Used between each file path "part".
        /// </summary>
        public GameObject PathSeperatorPrefab;

        /// <summary>
        /// Gets or sets the switch parent directory action, for each part of the path. The integer is the number of parents that has to be looped through.
        /// </summary>
        public System.Action<int> SwitchParentDirectory { get; set; }

        private int _currentFilePathLength;
        /// <summary>
        /// This is the character budget for the whole breadcrumb. Each part costs its text length
        /// plus 2 for the separator after it.
        /// </summary>
        private const int MAX_FILEPATH_LENGTH = 36;
        private const string KNOWNFOLDERS_FILE_TEXT = "knownfolders";
        private const string STREAMINGASSSETS_FILE_TEXT = "streamingassets";
        private const string KNOWNFOLDERS_REPLACED_FILE_TEXT = "user folders";
        private const string STREAMINGASSSETS_REPLACED_FILE_TEXT = "demo files";
        
        private readonly List<GameObject> _pathTexts = new List<GameObject>();

        /// <summary>
        /// Sets the path text to display the given folder. 
        /// </summary>
        /// <param name="folder">The folder file path to display.</param>
        public void SetPathText(ICalriNiaDirectory folder)
        {
            ClearPath();
            ConfigurePath(folder);
        }

        /// <summary>
        /// Clears the file path text.
        /// </summary>
        private void ClearPath()
        {
            for (int i = _pathTexts.Count - 1; i >= 0; i--)
            {
                // Destroy takes effect at the end of the frame, so old parts linger as children
                // until then. New parts are inserted at index 0, ahead of them.
                Destroy(_pathTexts[i]);
            }
            _pathTexts.Clear();
        }

        /// <summary>
        /// Configures the path.
        /// </summary>
        /// <param name="folder">The folder path to display.</param>
        private void ConfigurePath(ICalriNiaDirectory folder)
        {
            ClearPath();
            _currentFilePathLength = 0;

            ICalriNiaDirectory currFolder = folder;
            int pathDepth = 0;

            // Walks from the given folder up through its parents, so the first part built is the
            // deepest folder.
            while (currFolder != null)
            {
                GameObject fileTextSeperatorObj = Instantiate(PathSeperatorPrefab, transform);
                // Each new pair is moved to sibling index 0, ahead of those already built.
                // Ancestors therefore end up on the left: root, separator, ..., folder, separator.
                fileTextSeperatorObj.transform.SetSiblingIndex(0);
                _pathTexts.Add(fileTextSeperatorObj);
                
                //Create it.
                GameObject pathTextNewChild = Instantiate(PathPartPrefab, transform);
                pathTextNewChild.transform.SetSiblingIndex(0);
                _pathTexts.Add(pathTextNewChild);

                //Get the path info.
                FilePathTextPart pathTextNew = pathTextNewChild.GetComponent<FilePathTextPart>();
                string displayName = currFolder.DisplayName;
                
                // The replacement happens before the length check, so the name as shown is what
                // counts against the budget.
                OverridePathText(ref displayName);
                
                //Set it.
                pathTextNew.Text = displayName;
                // The part's click listener reads PathDepth at click time, so setting PathDepth
                // after Action still takes effect.
                pathTextNew.Action = SwitchParentDirectory;
                // 0 is the shown folder itself, 1 its parent, and so on. This is the parent count
                // passed to SwitchParentDirectory.
                pathTextNew.PathDepth = pathDepth;
                pathDepth++;

                //If the new text would overflow the max displayable amount, then cut it off.
                if (_currentFilePathLength + displayName.Length + 2 > MAX_FILEPATH_LENGTH)
                {
                    // Example: with 30 characters used and a 10-character name, 30 + 10 + 2 = 42
                    // exceeds 36. That leaves 36 - 30 - 2 = 4, so the part shows "..." plus the
                    // last 4 letters.
                    int textOverflowDifference = MAX_FILEPATH_LENGTH - _currentFilePathLength - 2;

                    if (textOverflowDifference < 0)
                    {
                        //Just disable the seperator obj, we are too far overflowing that even one whole text overflows
                        fileTextSeperatorObj.SetActive(false);
                        // At zero, the Substring below keeps nothing and the part shows only
                        // "...".
                        textOverflowDifference = 0;
                    }

                    string overflowText = "";
                    if (textOverflowDifference <= displayName.Length)
                    {
                        int excessLetters = displayName.Length - textOverflowDifference;
                        overflowText = displayName.Substring(excessLetters);
                    }
                    
                    pathTextNew.Text = "..." + overflowText;
                    
                    // The loop ends after the shortened part, so no higher ancestors are built.
                    _currentFilePathLength += pathTextNew.Text.Length + 2;
                    //Stop looping if we have exceeded the bounds.
                    break;
                }

                _currentFilePathLength += displayName.Length + 2;

                //Get the next parent directory.
                currFolder = currFolder.GetParentDirectory();
            }
        }

        /// <summary>
        /// Overrides the path text for replaced text.
        /// </summary>
        /// <param name="text">The text to replace.</param>
        private void OverridePathText(ref string text)
        {
            // The comparison is exact and case-sensitive, so only these lowercase names are
            // replaced.
            if (text == KNOWNFOLDERS_FILE_TEXT)
            {
                text = KNOWNFOLDERS_REPLACED_FILE_TEXT;
            }
            else if(text == STREAMINGASSSETS_FILE_TEXT)
            {
                text = STREAMINGASSSETS_REPLACED_FILE_TEXT;
            }
        }
    }
}
