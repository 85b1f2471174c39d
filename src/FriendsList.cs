/*
 * Lists friends' scores in a scroll view built on the pooled UIList. FriendsScores fills one cell
 * per score, taken from the pool or newly instantiated, then redraws the cells and resizes the
 * container, which also refreshes the scroll bounds of zoomOnToScrollableItem. The Me and No-one
 * buttons find the logged-in player's cell or the rank-1 cell and scroll it to the left edge after
 * a short delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class FriendsList : UIList<FriendListCell> {

	public ScrollRectEnsureVisible zoomOnToScrollableItem;
	private int cellsCount;

	void Awake () {
        cellsCount = 0;
        Init();
    }

    public override int NumberOfCells() { return cellsCount; }

	public override void UpdateCell(int index, FriendListCell cell)
	{
		cell.UpdateCell();
	}

	public override void UpdateCellInformation(int index, FriendListCell cell)
	{
		
	}

    public void FriendsScores(List<SocialFriendScore> scores)
    {
        // NumberOfCells reports this count; an empty list adds and redraws nothing, but the
        // container is still resized from the cells already held.
        cellsCount = scores.Count;

        if (cellsCount > 0)
        {
            foreach (SocialFriendScore score in scores)
            {
                AddCellWithData(score);
            }
            
            ReloadCells();
        }
		UpdateContainerSize();
    }
    
	private void AddCellWithData(SocialFriendScore score)
	{
		FriendListCell cell;
		// PopPooledCell already reparents and resets a pooled cell, so only a new instance needs
		// the setup below.
		if(this.pooledCells.Count > 0){
			cell = PopPooledCell();
		}
		else{
			cell = GameObject.Instantiate(cellPrefab);
			this.cells.Add(cell);
			cell.transform.SetParent(container, false);
			cell.transform.localScale = Vector3.one;
			cell.transform.localRotation = Quaternion.identity;
		}
		
        cell.FriendScore = score;
	}

	
	public RectTransform GetRectTransform(int index)
	{
		return cells[index].GetRectTransform();
	}

    public FriendListCell GetLoggedInUserCell()
    {
        foreach (FriendListCell cell in cells)
        {
            // The first cell whose score ID matches the player's user ID wins; null means no cell
            // matched.
            if (cell.FriendScore.ID.Equals(SocialGlobalData.Player.UserId))
            {
                return cell;
            }
        }
        return null;
    }

    public FriendListCell GetHighScoreCell()
    {
        foreach (FriendListCell cell in cells)
        {
            if (cell.FriendScore.Rank == 1)
            {
                return cell;
            }
        }
        return null;
    }

	/// <summary>
	/// The scroll bounds depend on the container size, so they are recomputed each time it changes.
	/// </summary>
	public override void UpdateContainerSize(){
		base.UpdateContainerSize();
		zoomOnToScrollableItem.UpdateBounds();
	}

    IEnumerator ShowCellAtLeftBound(FriendListCell cell)
    {
        // The scroll is delayed by 0.1 seconds instead of happening at once.
        yield return new WaitForSeconds(0.1f);
        zoomOnToScrollableItem.ShowItemAtLeftBound(cell.GetRectTransform());
    }

    public void NoOneButtonClicked()
    {
        FriendListCell cell = GetHighScoreCell();
        if (cell != null)
        {
            StartCoroutine(ShowCellAtLeftBound(cell));
        }
    }

    public void MeButtonClicked()
    {
        FriendListCell cell = GetLoggedInUserCell();
        if (cell != null)
        {
            StartCoroutine(ShowCellAtLeftBound(cell));
        }
    }
}
