/*
 * Defines StyleEntry class names for adding, showing, moving and uploading folders, as static
 * fields shared by every user of the class.
 */
using UnityEngine.UIElements;

public class Style_Folders {

	public static StyleEntry FoldersAdd = new StyleEntry { Class = "folders-add" }; 
	public static StyleEntry FoldersFolder = new StyleEntry { Class = "folders-folder" }; 
	public static StyleEntry FoldersMove = new StyleEntry { Class = "folders-move" }; 
	public static StyleEntry FoldersUpload = new StyleEntry { Class = "folders-upload" }; 
}
