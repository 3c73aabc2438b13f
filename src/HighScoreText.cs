using Foundation;
using UnityEngine;
using UnityEngine.UI;

public class HighScoreText : MonoBehaviour
{
    private Text highScoreText;

    private void Awake()
    {
        highScoreText = GetComponent<Text>();
    }

    // Use this for initialization
    void Start ()
    {

    }
	
	// Update is called once per frame
	void Update ()
    {
        // This is rewritten every frame, so the label follows highScore without a change event.
        highScoreText.text = string.Empty + ScoreHandler.instance.highScore;
    }
}
