using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The.One.store: the fun club offer, opened from the club teaser in the debrief's third drop
/// slot. A billing stand-in: the platform's store and its payments are not here, so a purchase
/// always answers unpaid. Nothing adds to The.One.persistenceMgr.ownedSkus, so the third slot
/// keeps showing the teaser instead of a card.
/// </summary>
public class Store : MonoBehaviour
{
	/// <summary>The store's answer to a purchase.</summary>
	public SpriteText answerText;
	public UIButton buyButton;
	public UIButton closeButton;

	public void Show()
	{
		answerText.Text = string.Empty;
		Util.CenterOnScreen(gameObject);
	}

	/// <summary>
	/// The billing stand-in takes no payment: the purchase is refused and nothing is owned.
	/// </summary>
	public void BuyTapped()
	{
		answerText.Text = "NOT PAID: NOTHING WAS BOUGHT";
		The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
	}

	public void CloseTapped()
	{
		Util.MoveOffScreen(gameObject);
		The.One.mainMenu.Show();
	}
}
