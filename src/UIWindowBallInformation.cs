/*
 * Empty information window for balls; all its behaviour comes from UIWindow.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Assets.Scripts.Utilities;
using Assets.Scripts.User;
using Assets.Scripts.Balls;
using Assets.Scripts.Characters;
using Assets.Scripts.Managers;
using System.Ext.Utilities;
using ZenleRix;

public class UIWindowBallInformation : UIWindow
{

}
