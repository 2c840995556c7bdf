/*
 * An asset that builds a GroupIdentifier holding a group name in the current application language,
 * the priority wrapped in a GroupPriority, and an icon.
 */
using _Absorber.Core.Utility.PriorityHelper;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using UnityEngine;

namespace _Absorber.Infrastructure.Groups
{	
	[CreateAssetMenu(fileName = "Asset Group Identifier", menuName = "Groups/Identifier")]
	public class AssetGroupIdentifierSO : ScriptableObject
	{
		[SerializeField] private Sprite icon;
		[SerializeField] private string groupHebrewName;
		[SerializeField] private string groupEnglishName;
		
		/// <summary>
		/// GroupIdentifierComparer returns -1 when x has the larger value, so higher priorities
		/// sort first.
		/// </summary>
		[Tooltip("Higher value = Higher Priority")]
		[SerializeField] private int priority;
		private const string DefaultGroupName = "Default Group";

		private string GroupName
		{
			get
			{
				var groupName = DefaultGroupName;
				var language = ApplicationSettingsManager.Instance.Language;
				// Any language other than English or Hebrew keeps the default name.
				switch (language)
				{
					case SystemLanguage.English:
						// The ?? operator replaces only a null name.
						groupName = groupEnglishName ?? DefaultGroupName;
						break;
					case SystemLanguage.Hebrew:
						groupName = groupHebrewName ?? DefaultGroupName;
						break;
				}
				
				return groupName;
			}
		}
		
		public GroupIdentifier GetIdentifier() => new(GroupName, new GroupPriority(priority), icon);
	}
}
