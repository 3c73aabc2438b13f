// The carousel shops as the scene holds them: the shop camera, the ball carousel (one page per ball of BallsManager) and
// the character carousel (CharacterSkinManager's looks; one template page, GetAllSkins adds the others). Print shows them.
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Databinding;
using UnityEngine;
using UnityEngine.UI;

public static class SceneShops
{
	// Looks of the character carousel: name, price, locked, unlocked by default.
	static readonly (string name, int price, bool locked)[] Skins = { ("Rookie", 0, false), ("Ninja", 200, true), ("Wizard", 500, true) };
	// Extra balls of BallsManager beside its default one: name, life, size, locked, price.
	static readonly (string name, int life, float size, bool locked, int price)[] Balls = { ("Fire", 20, 1.2f, true, 500), ("Bomb", 10, 1.5f, true, 900) };

	public static void Build(List<GameObject> roots)
	{
		// First throws when no root has a BallsManager, so SceneGame.Build must run before this.
		var ballsManager = roots.Select(r => r.GetComponent<BallsManager>()).First(m => m != null);
		// The default ball is always free and unlocked.
		ballsManager.currentBall.IsLocked = false;
		ballsManager.currentBall.Price = 0;
		foreach (var (name, life, size, locked, price) in Balls)
		{
			// The child is named "ball_fire" or "ball_bomb", and that name is also the sprite's
			// name.
			var ball = Wire.Add<Ball>(ballsManager.gameObject, "ball_" + name.ToLowerInvariant());
			var sprite = Prefabs.Art(Wire.Add<Transform>(ball.gameObject, "Sprite").gameObject, ball.name);
			Wire.Set(ball, "_spriteRenderer", sprite);
			ball.Name = name; ball.Life = life; ball.Size = size; ball.IsLocked = locked; ball.Price = price;
		}

		var skins = new GameObject("CharacterSkinManager");
		// Inactive before AddComponent, so the manager does not wake while its skins are still
		// being added.
		skins.SetActive(false);
		skins.AddComponent<CharacterSkinManager>();
		foreach (var (name, price, locked) in Skins)
		{
			var skin = Wire.Add<CharacterSkin>(skins, name);
			// Unlocked by default means exactly the skins that are not locked.
			skin.Name = name; skin.Price = price; skin.IsLocked = locked; skin.IsUnlockedByDefault = !locked;
			skin.Image = Resources.Load<Sprite>("Characters/" + name);
		}
		roots.Add(skins);

		var canvas = new GameObject("ShopCanvas", typeof(RectTransform));
		canvas.SetActive(false);
		((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
		canvas.AddComponent<Canvas>();
		roots.Add(canvas);
		var camera = Wire.Add<Camera>(canvas, "ShopCamera");
		// The shop camera starts disabled.
		camera.enabled = false;
		camera.gameObject.AddComponent<ShopCamera>();

		var ballsShop = Shop<UI_BallsShop>(canvas, "BallsShop", out var ballPages);
		ballsShop.ballsList = new List<UI_BallShopItem>();
		// includeInactive picks up the inactive balls; pages follow child order, the default ball
		// first, then the table's balls.
		foreach (var ball in ballsManager.GetComponentsInChildren<Ball>(true))
		{
			var page = Page<UI_BallShopItem>(ballPages, ball.name);
			page.ball = ball;
			ballsShop.ballsList.Add(page);
		}

		var characterShop = Shop<UI_CharacterShop>(canvas, "CharacterShop", out var skinPages);
		// The single template page "Skin" shows the first skin; the header notes that GetAllSkins
		// adds pages for the others.
		characterShop.currentSkin = Page<UI_ShopItem_Character>(skinPages, "Skin");
		// Index [0] throws if Skins is empty.
		characterShop.currentSkin.skin = skins.GetComponentsInChildren<CharacterSkin>(true)[0];
		characterShop.skinsList = new List<UI_ShopItem_Character> { characterShop.currentSkin };
	}

	/// <summary>A carousel: the shop model bound to itself, a ScrollRect whose content holds the pages, and its snap on a child of its own.</summary>
	static T Shop<T>(GameObject parent, string name, out GameObject pages) where T : UI_Shop
	{
		var shop = Wire.Add<T>(parent, name);
		// The shop's BindingContext binds to the shop itself.
		shop.gameObject.AddComponent<BindingContext>().ViewModel = shop;
		var scroll = Wire.Add<ScrollRect>(shop.gameObject, name + "Scroll");
		((RectTransform)scroll.transform).sizeDelta = new Vector2(Screen.width, 600);
		scroll.viewport = (RectTransform)Wire.Add<RectTransform>(scroll.gameObject, "Viewport").transform;
		scroll.viewport.sizeDelta = new Vector2(Screen.width, 600);
		pages = Wire.Add<RectTransform>(scroll.viewport.gameObject, "Content").gameObject;
		scroll.content = (RectTransform)pages.transform;
		shop.scroll = Wire.Add<ScrollSnapRect>(scroll.gameObject, name + "Pages");
		return shop;
	}

	static T Page<T>(GameObject content, string name) where T : UI_ShopItem
	{
		var image = Wire.Add<Image>(content, name);
		((RectTransform)image.transform).sizeDelta = new Vector2(300, 300);
		return image.gameObject.AddComponent<T>();
	}

	public static void Print()
	{
		foreach (var shop in UnityEngine.Object.FindObjectsOfType<UI_Shop>())
		{
			string extra = shop is UI_BallsShop b ? " life " + b.Life + " size " + b.Size + " ability " + b.AbilityType : "";
			// The balls shop reports the current ball; every other shop reports the current
			// character skin; either prints empty when its manager or selection is null.
			string current = shop is UI_BallsShop bs ? BallsManager.instance?.currentBall?.Name : CharacterSkinManager.instance?.currentSkin?.Name;
			Console.WriteLine("[carousel] " + shop.name + (shop.IsVisible ? "" : " (hidden)") + ": page " + shop.scroll.GetPage() + " of " + shop.scroll.PageCount
				+ " \"" + shop.Name + "\"" + extra + " price " + shop.Price + (shop.IsLocked ? " locked" : "") + "; current " + current
				+ (ShopCamera.instance != null && ShopCamera.instance.currentCamera.enabled ? "; shop camera on" : ""));
			Console.WriteLine("  click " + shop.GetType().Name + ".OnBackClick | OnPlayClick | SetVisibility true/false" + (shop is UI_CharacterShop ? " | GetAllSkins" : "")
				+ "  click " + shop.scroll.name + ".SetPage N | NextScreen | PreviousScreen  click ShopCamera.CameraActive true/false");
		}
	}
}
