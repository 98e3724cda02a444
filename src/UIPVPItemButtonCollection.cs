/*
 * Holds the item slot buttons and the link back to PVPComponent. It enables, fills or looks up
 * slots by index, and ignores indexes past the end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPVPItemButtonCollection : MonoBehaviour
{
	[SerializeField]
	private PVPComponent _PVPComponent;
	[SerializeField]
	private List<UIPVPItemButton> _buttons;
	
	public int Count
	{
		get
		{
			return this._buttons.Count;
		}
	}
	
	public PVPComponent Controller
	{
		get
		{
			return this._PVPComponent;
		}
	}
	
	public void EnableButtons(bool enable)
	{
		for(int i = 0; i < this._buttons.Count; i++)
		{
			// Skips slots whose type value is 0 and items already used this match, so re-enabling
			// never revives a spent item.
			if(!Singleton<MatchManager>.instance.IfPvpItemUsedInMatch(((int)this._buttons[i]._type).ToString()) && 
				(int)this._buttons[i]._type != 0)
			{
				this._buttons[i].EnableButton(enable);
			}
		}
	}
	
	public void SetButton(int index, PVPItemBase.ItemType type, bool enable)
	{
		if(index < this._buttons.Count)
		{
			this._buttons[index].Init(type, enable);
			// The index is set so that OnClick reports this slot to UseItem.
			this._buttons[index].Index = index;
		}
	}
	
	public UIPVPItemButton GetButton(int index)
	{
		if(index < this._buttons.Count)
		{
			return this._buttons[index];
		}
		
		return null;
	}
}
