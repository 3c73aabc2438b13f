/*
 * Runs an in-game drop-down menu that slides a button panel between two anchor transforms and
 * offers a confirmed exit from the match. Opening activates the object and slides out, and closing
 * slides back and deactivates it once done. The buttons stay non-interactable while either slide
 * runs. Exiting opens a confirmation window, closes the panel and turns off drag input until that
 * window is hidden.
 */
using Foundation;
using ZenleRix;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Managers;

public class InGameDropDownPanel : MonoBehaviour
{
    public Transform DropDownPanelOutPos;
    public Transform DropDownPanelInPos;
    public Button[] buttons;
    [SerializeField]
    private Transform _buttonPanel;
    public void OnOpenDropDownPanel()
    {
        gameObject.SetActive(true);
        SetInteractable(false);

        // A close slide still running is stopped, and snapping to the start point means a reopen
        // during it restarts from a known position.
        LeanTween.cancel(_buttonPanel.gameObject);
        _buttonPanel.position = DropDownPanelInPos.position;
        LeanTween.move(_buttonPanel.gameObject, DropDownPanelOutPos.position, 0.5f).setEaseInOutCubic().setOnComplete(() =>
        {
            SetInteractable(true);
        });
    }
    public void OnCloseDropDownPanel()
    {
        SetInteractable(false);

        // Snapping to the out point makes every close slide start from the fully open position.
        _buttonPanel.position = DropDownPanelOutPos.position;
        LeanTween.move(_buttonPanel.gameObject, DropDownPanelInPos.position, 0.5f).setEaseInOutCubic().setOnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }

    public void OnExitButtonClick()
    {
        UIWindowConfirmation window = ZenleRix.Singleton<UIWindowManager>.instance.GetWindow<UIWindowConfirmation>(UIWindowId.Confirmation);
        window.Initialize(UIWindowConfirmation.Options.Ok | UIWindowConfirmation.Options.Cancel, LocalizationService.Instance.Get("Text.Long.AreYouSureExitMenu"), LocalizationService.Instance.Get("Text.Quit"));
        window.SetButtonOk(OnOkClick, null);
        // The back button on the confirmation window acts like Ok, so it also leaves the match.
        window.SetOnBackButtonClick(OnOkClick);
        window.onHiddenEvent += OnWindowClosed;
        window.Open();

        OnCloseDropDownPanel();
        // Drag input stays off until OnWindowClosed turns it back on when the confirmation window
        // is hidden.
        DragHandler.InputEnabled = false;
    }

    private void OnWindowClosed(UIWindow window)
    {
        // Removing the handler first means it runs only for this one hiding of the window.
        window.onHiddenEvent -= OnWindowClosed;
        DragHandler.InputEnabled = true;
    }

    private void OnOkClick()
    {
        // Offline play goes back to the initializing state and skips the concede and game-over
        // steps.
        if (OfflineManager.OfflineMode)
        {
            GameStateManager.GoToState(GameStateType.Initializing);
        }
        else
        {
            if (NetworkGame.isOnline)
            {
                NetworkGame.instance.client.LetOpponentWin();
            }
            // While IsFTUEActive is set, no game over is recorded before going to the main menu.
            if (!GameManager.instance.IsFTUEActive)
            {
                // The local player is recorded as the loser only when the connection is still
                // valid, and with result None otherwise.
                GameManager.instance.GameOver(GameManager.instance.LocalPlayer.Type, GameManager.instance.GameLogic.IsConnectionValid ? GameResultType.Loser : GameResultType.None);
            }
            GameStateManager.GoToState(GameStateType.MainMenu);
        }
    }

    private void SetInteractable(bool isInteractable)
    {
        foreach (Button button in buttons)
        {
            button.interactable = isInteractable;
        }
    }
}
