/*
 * Window for a bundle item with no members of its own.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIWindowBundleItem : UIWindow
{

}
