using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SFB;
using UnityEngine;
using UnityEngine.Serialization;

public class PlayerLogSaverMediator : MonoBehaviour
{
    private float _lastClickTime;

    private string _srcPath;
    
    private void Start()
    {
      _lastClickTime = Time.time;
      _srcPath = Path.Combine(Application.persistentDataPath, "Player.log");
    }

    public void StartLogSaving()
    {
        // Backup timeregulator
        if (Time.time - _lastClickTime < 2.0f)
        {
            return;
        }
       
        _lastClickTime = Time.time;
        
        #if UNITY_STANDALONE
        Task.Run(()=>
        {
            StandaloneFileBrowser.OpenFolderPanelAsync("Log File Location:","",false,OnSavePathSelected);
        });
        #endif
        
    }
    
    
    private void OnSavePathSelected(string[] saveFilePath)
    {
        if (saveFilePath == null || saveFilePath.Length == 0 || string.IsNullOrEmpty(saveFilePath[0]))
        {
            return;
        }
        
        //Destination path
        var dateTime = DateTime.Now;
        var localTime = dateTime.Date.ToString("dd/MM/yyyy");
        
        localTime = localTime.Replace("/", "_");
        
        var time = dateTime.TimeOfDay.ToString(@"hh\:mm\:ss");
        time = time.Replace(":","_");
        
        string filename = "CalriniaSpace_Log_" + localTime + "_" + time;
        string destPath = Path.Combine(saveFilePath[0], filename);
        destPath += ".log";
        
        try
        {
            if (File.Exists(_srcPath))
            {
                File.Copy(_srcPath, destPath);  
            
                Debug.Log("Log Files saved to: " + destPath);
            }
        }
        catch (Exception)
        {
        }
    }
}
