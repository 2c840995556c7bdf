/*
 * Spawns and removes a version checker panel in front of the camera and asks a remote JSON file
 * whether a newer build exists. Opening and closing report to the base mediator through
 * OnOpenedGui and OnClosedGui. The check downloads the file, fills in the running app's usage type
 * and version, and lets AresVersionDataBase compare them. It then stores the online version in the
 * shared WelcomeModel.
 */
using System;
using Cysharp.Threading.Tasks;
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;

namespace CalriNia.ARES.Systems.VersionChecker
{
	public class VersionCheckerMediator : BasePanelMediator
	{
		private const string VERSION_URL =
			"https://updates.example/notif/AresProductVersioning.json";


		[SerializeField] private GameObject _versionCheckerPrefab;
		/// <summary>
		/// The field is serialized, so a scene or prefab can point the check at a different URL
		/// than the constant default.
		/// </summary>
		[SerializeField] private string _versionUrl = VERSION_URL;
		private GameObject _versionCheckerPanel;

		[Inject] private WelcomeModel _welcomeModel;

		private Transform _appTransform => CalnoDex.AppWorldService.AppUi;

		private CalnoDex.IsarUsageType _currentIsarUsage => CalnoDex.IsarUsage;
		private string _currentVersion => CalnoDex.GetVersion();



		public void OpenVersionPanel()
		{
			// Removing any existing panel first keeps at most one instance alive.
			DestroyVersionPanel();

			GameObject panelPrefab = _versionCheckerPrefab;
			Transform cameraTransform = Microsoft.MixedReality.Toolkit.Utilities.CameraCache.Main.transform;
			// The panel is placed 0.4 units along the camera's forward direction; for example, a
			// camera at (0, 1.6, 0) facing +z puts it at (0, 1.6, 0.4).
			Vector3 spawnPosition = cameraTransform.position + cameraTransform.forward * 0.4f; // Adjust the distance as needed
			Quaternion spawnRotation = Quaternion.LookRotation(cameraTransform.forward, cameraTransform.up);

			_versionCheckerPanel = Instantiate(panelPrefab.gameObject, spawnPosition, spawnRotation, _appTransform);

			var actions = _versionCheckerPanel.GetComponent<ICalriNiaGUIElement>();

			OnOpenedGui(null);
		}

		public void CloseVersionPanel()
		{
			DestroyVersionPanel();

			OnClosedGui(null);
		}

		private void DestroyVersionPanel()
		{
			if (_versionCheckerPanel == null)
				return;

			// The field is cleared before Destroy because Unity only removes the object at the end
			// of the frame. Later calls then already see that no panel exists.
			var versionCheckerPanelCopy = _versionCheckerPanel;
			_versionCheckerPanel = null;

			Destroy(versionCheckerPanelCopy);
		}

		/// <summary>
		/// Returns false on a failed request, an empty body or any thrown exception. The `using`
		/// block disposes the request on every one of these paths.
		/// </summary>
		public async UniTask<bool> CheckIfNewVersionAvailableAsync()
		{
			using (var webRequest = UnityWebRequest.Get(_versionUrl))
			{
				try
				{
					await webRequest.SendWebRequest();

					if (webRequest.result == UnityWebRequest.Result.Success)
					{
						string json = webRequest.downloadHandler.text;
						if (string.IsNullOrEmpty(json))
							return false;

						var versionDataBase = JsonUtility.FromJson<AresVersionDataBase>(json);

						// These values come from the running app and overwrite whatever the parsed
						// JSON held in these fields, before IsNewVersionAvailable reads them.
						versionDataBase.IsarType = _currentIsarUsage;
						versionDataBase.LocalVersion = _currentVersion;

						bool newVersionAvailable = versionDataBase.IsNewVersionAvailable();

						// The online version is stored even when it is not newer. The model's
						// Version only changes when an update exists.
						_welcomeModel.AvailableOnlineVersion = versionDataBase.GetUpdatedVersionId();

						if (newVersionAvailable)
						_welcomeModel.Version = _welcomeModel.AvailableOnlineVersion;

						return newVersionAvailable;
					}
				}
				catch (Exception e)
				{
					Debug.Log(e);

					Debug.Log("Web error: " + webRequest.error);
					return false;
				}

				return false;
			}
		}
	}
}
