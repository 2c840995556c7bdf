/*
 * Places media panels for video, PDF and image items, each under the app world's multimedia root.
 * It either creates a panel from the prefab for the item's type or reactivates the panel the item
 * already holds. SpawnMediaPlayerStacked first replaces the local list with a copy of the caller's
 * list, then shifts the requested position once for each panel that is still shown and unmoved, so
 * a new panel steps away from earlier ones. SpawnMediaPlayer uses the position as given. Both
 * record the pose on the item and go through SpawnMedia. Newly created panels report their moves
 * back to the mediator as updates.
 */
using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Core.Application;
using UnityEngine;

namespace CalriNia.ARES.Systems.MultimediaTool
{
	public class MultimediaToolGUISpawner : MonoBehaviour
	{
		[SerializeField]
		private MultimediaToolGUIMediator _multimediaToolGUIMediator;

		[Header("Media Player Settings"), SerializeField]
		private GameObject _videoPlayerPrefab;

		[SerializeField]
		private GameObject _pdfReaderPrefab;

		[SerializeField]
		private GameObject _ImageReaderPrefab;

		[SerializeField]
		private Vector3 _newPanelAnchorOffset = Vector3.zero;

		/// <summary>
		/// Items spawned so far; GetPositionWithOffset counts the shown, unmoved panels in this
		/// list.
		/// </summary>
		private List<MultimediaItemData> _multimediaToolItemsList = new List<MultimediaItemData>();

		public void SpawnMediaPlayerStacked(List<MultimediaItemData> multimediaToolItemsList, MultimediaItemData sentItem, Vector3 spawnPosition, Quaternion spawnRotation, Vector3 defaultSpawnPosition)
		{
			// Taking a copy means the Add in SpawnMedia grows only this list, not the caller's,
			// and any entries held here from earlier calls are dropped.
			_multimediaToolItemsList = new List<MultimediaItemData>(multimediaToolItemsList);
			Vector3 positionWithOffset = GetPositionWithOffset(spawnPosition);
			sentItem.CurrentPosition = positionWithOffset;
			sentItem.SpawnPosition = positionWithOffset;
			sentItem.SpawnRotation = spawnRotation;
			// Only the stacked path overwrites DefaultSpawnPosition, and it uses the shifted
			// position.
			sentItem.DefaultSpawnPosition = positionWithOffset;
			SpawnMedia(sentItem);
		}

		public void SpawnMediaPlayer(MultimediaItemData sentItem, Vector3 spawnPosition, Quaternion spawnRotation)
		{
			sentItem.CurrentPosition = spawnPosition;
			sentItem.SpawnPosition = spawnPosition;
			sentItem.SpawnRotation = spawnRotation;
			SpawnMedia(sentItem);
		}

		private void SpawnMedia(MultimediaItemData sentItem)
		{
			// This must be set before the switch, because the Instantiate calls parent the new
			// panel to this transform. A type matching no case spawns nothing but is still
			// appended below.
			sentItem.ParentSpawnTransform = CalnoDex.AppWorldService.MultimediaRoot.transform;
			switch (sentItem.Type)
			{
			case MultimediaItemData.MediaType.Video:
				SpawnVideoPlayer(sentItem);
				break;
			case MultimediaItemData.MediaType.Pdf:
				SpawnPdfReader(sentItem);
				break;
			case MultimediaItemData.MediaType.Image:
				SpawnImageReader(sentItem);
				break;
			}
			// The item is appended on every call, including when an existing panel is only
			// reopened.
			_multimediaToolItemsList.Add(sentItem);
		}

		private void SpawnPdfReader(MultimediaItemData sentItem)
		{
			// Unity's null check also treats a destroyed panel as missing, so a fresh one is
			// instantiated in that case.
			if (sentItem.CurrentMediaPlayer == null)
			{
				GameObject mediaPlayerObject = UnityEngine.Object.Instantiate(_pdfReaderPrefab, sentItem.SpawnPosition, sentItem.SpawnRotation, sentItem.ParentSpawnTransform);
				sentItem.CurrentMediaPlayer = mediaPlayerObject;
				MultimediaPlayerBasePanelGUI playerPanel = mediaPlayerObject.GetComponent<MultimediaPlayerBasePanelGUI>();
				playerPanel.Init(sentItem);
				// The move handler is attached only when a panel is created, so reopening does not
				// subscribe it again.
				playerPanel.PositionMoved = (Action<MultimediaItemData>)Delegate.Combine(playerPanel.PositionMoved, new Action<MultimediaItemData>(MultimediaPlayerBasePanelGUI_PositionMoved));
			}
			else
			{
				// A panel that is already visible is left alone; a hidden one is reactivated and
				// then told to Open.
				if (sentItem.CurrentMediaPlayer.gameObject.activeSelf)
				{
					return;
				}
				sentItem.CurrentMediaPlayer.gameObject.SetActive(value: true);
				sentItem.CurrentMediaPlayer.gameObject.GetComponent<MultimediaPlayerBasePanelGUI>().Open();
			}
		}

		/// <summary>
		/// Follows the same create-or-reopen path as the PDF reader, using the image prefab.
		/// </summary>
		private void SpawnImageReader(MultimediaItemData sentItem)
		{
			if (sentItem.CurrentMediaPlayer == null)
			{
				GameObject mediaPlayerObject = UnityEngine.Object.Instantiate(_ImageReaderPrefab, sentItem.SpawnPosition, sentItem.SpawnRotation, sentItem.ParentSpawnTransform);
				sentItem.CurrentMediaPlayer = mediaPlayerObject;
				MultimediaPlayerBasePanelGUI playerPanel = mediaPlayerObject.GetComponent<MultimediaPlayerBasePanelGUI>();
				playerPanel.Init(sentItem);
				playerPanel.PositionMoved = (Action<MultimediaItemData>)Delegate.Combine(playerPanel.PositionMoved, new Action<MultimediaItemData>(MultimediaPlayerBasePanelGUI_PositionMoved));
			}
			else
			{
				if (sentItem.CurrentMediaPlayer.gameObject.activeSelf)
				{
					return;
				}
				sentItem.CurrentMediaPlayer.gameObject.SetActive(value: true);
				sentItem.CurrentMediaPlayer.gameObject.GetComponent<MultimediaPlayerBasePanelGUI>().Open();
			}
		}

		/// <summary>
		/// Follows the same create-or-reopen path as the PDF reader, using the video prefab.
		/// </summary>
		private void SpawnVideoPlayer(MultimediaItemData sentItem)
		{
			if (sentItem.CurrentMediaPlayer == null)
			{
				GameObject mediaPlayerObject = UnityEngine.Object.Instantiate(_videoPlayerPrefab, sentItem.SpawnPosition, sentItem.SpawnRotation, sentItem.ParentSpawnTransform);
				sentItem.CurrentMediaPlayer = mediaPlayerObject;
				MultimediaPlayerBasePanelGUI playerPanel = mediaPlayerObject.GetComponent<MultimediaPlayerBasePanelGUI>();
				playerPanel.Init(sentItem);
				playerPanel.PositionMoved = (Action<MultimediaItemData>)Delegate.Combine(playerPanel.PositionMoved, new Action<MultimediaItemData>(MultimediaPlayerBasePanelGUI_PositionMoved));
			}
			else
			{
				if (sentItem.CurrentMediaPlayer.gameObject.activeSelf)
				{
					return;
				}
				sentItem.CurrentMediaPlayer.gameObject.SetActive(value: true);
				sentItem.CurrentMediaPlayer.gameObject.GetComponent<MultimediaPlayerBasePanelGUI>().Open();
			}
		}

		/// <summary>
		/// Forwards a panel's move to the mediator as an Update, so the stored pose can follow it.
		/// </summary>
		private void MultimediaPlayerBasePanelGUI_PositionMoved(MultimediaItemData item)
		{
			_multimediaToolGUIMediator.OnMediaUpdated(item, MultimediaUpdateMode.Update);
		}

		/// <summary>
		/// Example: with an offset of (0.1, 0, 0) and three listed items, two shown and unmoved and
		/// one moved, the result is parentPosition + (0.2, 0, 0). With the default zero offset, the
		/// position is returned unchanged.
		/// </summary>
		private Vector3 GetPositionWithOffset(Vector3 parentPosition)
		{
			Vector3 result = parentPosition;
			for (int i = _multimediaToolItemsList.Count - 1; i >= 0; i--)
			{
				MultimediaItemData multimediaItemData = _multimediaToolItemsList[i];
				GameObject currentMediaPlayer = multimediaItemData.CurrentMediaPlayer;
				// An item counts only if its panel exists, is active, and has not been moved by
				// the user.
				if (!(currentMediaPlayer == null) && !(!currentMediaPlayer.activeSelf || multimediaItemData.IsMoved))
				{
					result += _newPanelAnchorOffset;
				}
			}
			return result;
		}
	}
}
