/*
 * Writes the local time as HH:mm into the TextMeshPro once a second until the object is destroyed.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

namespace _Absorber.App.Visual
{
public class SetTextToTime : SerializedMonoBehaviour
{
    private TextMeshPro textMesh;
    void Awake()
    {
        textMesh = GetComponent<TextMeshPro>();
        UpdateTime(this.GetCancellationTokenOnDestroy()).Forget();
        
    }
    
    

    async UniTaskVoid UpdateTime(CancellationToken token)
    {
        while (!token.IsCancellationRequested)
        {
            textMesh.text = DateTime.Now.ToString("HH:mm");
            // The true argument makes the delay ignore the time scale, so the clock keeps updating
            // while the game is paused.
            await UniTask.Delay(1000, true, cancellationToken: token);
        }
    }
}
}
