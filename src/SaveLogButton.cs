/*
 * Wires the required Button's click to StartLogSaving on the log saver that Zenject injects.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

[RequireComponent(typeof(Button))]
public class SaveLogButton : MonoBehaviour
{
    [Inject] private PlayerLogSaverMediator _playerLogSaverMediator;
    
    void Start()
    {
        gameObject.GetComponent<Button>().onClick.AddListener(_playerLogSaverMediator.StartLogSaving);
    }
}
