/*
 * Keeps a TextMeshPro label showing the current arena's prize, updated each time the arena manager
 * reports an arena change.
 */
using Foundation;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Managers;

public class CoinText : MonoBehaviour
{
    private TextMeshProUGUI coinText;

    private void Awake()
    {
        coinText = GetComponent<TextMeshProUGUI>();
    }

    // Use this for initialization
    void Start ()
    {
        ArenaManager.instance.onCurrentArenaChanged += OnCurrentArenaChanged;
    }

    private void OnCurrentArenaChanged(Arena arena)
    {
        // The number is followed by the label's sprite at index 0, so a prize of 50 reads as 50
        // and then that sprite.
        coinText.text = arena.Prize + "<sprite index=0>";
    }
}
