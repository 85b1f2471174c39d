/*
 * Holds the gift and request cells of the requests popup and their selection.
 * SocialRequestsRecieved syncs the cells with a fresh request list by ID: new requests get cells,
 * known ones stay, and cells whose requests are gone return to the pool. Selection arrives from
 * the popup's select-all toggle as an event and from each cell's ToggleButton; Accept is enabled
 * while a cell is selected. Accepting pools the selected cells and broadcasts their requests and
 * the remaining count.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

#pragma warning disable

public class GiftsRequestsList : UIList<GiftRequestCell> {

	public Button AcceptButton;
	private int cellsCount;

	void Awake () {
        cellsCount = 0;
		AcceptButton.onClick.AddListener(SendToSelectedCells);
        Init();

		// The popup's select-all toggle broadcasts this event; the listener is removed again in
		// OnDestroy.
		GlobalEventManager.AddListener<bool>(GlobalEvent.UI_REQUESTS_BUTTON_SELECTED, SetAllSelection);
    }
	
	void OnDestroy () {
		GlobalEventManager.RemoveListener<bool>(GlobalEvent.UI_REQUESTS_BUTTON_SELECTED, SetAllSelection);
    }

    public override int NumberOfCells() { return cellsCount; }
	
	public override void UpdateCell(int index, GiftRequestCell cell)
	{
		cell.UpdateCell();
	}
	
	public override void UpdateCellInformation(int index, GiftRequestCell cell)
	{
		
	}

    public void SocialRequestsRecieved(List<SocialRequest> requests)
    {
        // Snapshot of the current cells; any cell still in it after the loop has no matching
        // request and is pooled.
        List<GiftRequestCell> oldCells = new List<GiftRequestCell>();
        oldCells.AddRange(cells);

        cellsCount = requests.Count;

        if (cellsCount > 0)
        {
            foreach (SocialRequest request in requests)
            {
                GiftRequestCell cell = GetCellWithRequest(request.ID);

                if (cell == null)
                {
                    AddCellWithData(request);
                    // AddCellWithData leaves the new or reused cell at the end of cells, so the
                    // last index is the one to redraw.
                    UpdateCell(cells.Count - 1, cells[cells.Count - 1]);
                }
                else
                {
                    oldCells.Remove(cell);
                }
            }

            foreach (GiftRequestCell cell in oldCells)
            {
                RemoveCell(cell);
            }
        }
        else
        {
            // An empty request list pools every cell without matching by ID.
            RemoveAllCells();
        }

		UpdateContainerSize();
    }

	public void DeselectAll(){
		for (int i = 0; i < cells.Count; i++){
			GiftRequestCell cell = cells[i];
			cell.ToggleOff();
		}
		AcceptButton.interactable = false;
	}

	public void SelectAll(){
		for (int i = 0; i < cells.Count; i++){
			GiftRequestCell cell = cells[i];
			cell.ToggleOn();
		}
		AcceptButton.interactable = true;
	}

	private void SetAllSelection(bool selection){
		if(selection){
			SelectAll();
		}else{
			DeselectAll();
		}
	}

	private void SendToSelectedCells(){
		List<GiftRequestCell> selectedCells = GetSelectedCells();
		List<SocialRequest> requests = new List<SocialRequest>();
		foreach(GiftRequestCell cell in selectedCells){
			requests.Add(cell.Request);
			// Each selected cell's request is collected before the cell is pooled.
			RemoveCell(cell);
		}

		GlobalEventManager.Broadcast<List<SocialRequest>>(GlobalEvent.REPLY_TO_SOCIAL_REQUEST, requests);
		// The count is taken after removal, e.g. 5 cells with 2 selected broadcasts 3.
		GlobalEventManager.Broadcast<int>(GlobalEvent.GIFTS_COUNT, cells.Count);
		GlobalEventManager.Broadcast(GlobalEvent.UI_REQUESTS_ACCEPTED);
	}

	private List<GiftRequestCell> GetSelectedCells(){
		List<GiftRequestCell> selectedCells = new List<GiftRequestCell>();
		for(int i = 0; i < cells.Count; i++){
			GiftRequestCell cell = cells[i];
			if(cell.isSelected()){
				selectedCells.Add(cell);
			}
		}
		return selectedCells;
	}

    private void AddCellWithData(SocialRequest request)
    {
		GiftRequestCell cell;
		if(this.pooledCells.Count > 0){
			cell = PopPooledCell();
		}
		else{
			cell = GameObject.Instantiate(cellPrefab);
            // The click listener and CellsHolder are set only on new instances; a pooled cell
            // keeps those it got when first created.
            cell.button.onClick.AddListener(() =>
            {
                GlobalEventManager.Broadcast(GlobalEvent.TRANSFORM_CLICKED);
            });
			this.cells.Add(cell);
			cell.transform.SetParent(container, false);
			cell.transform.localScale = Vector3.one;
			cell.transform.localRotation = Quaternion.identity;

			cell.CellsHolder = this;
		}
		
        cell.Request = request;
    }

    private GiftRequestCell GetCellWithRequest(string requestId)
    {
        for (int i = 0; i < cells.Count; i++)
        {
			// Matches by request ID, unlike GiftRequestCell.ContainsRequest, which compares object
			// IDs.
			if (cells[i].Request.ID == requestId)
            {
                return cells[i];
            } 
        }

        return null;
    }

	/// <summary>
	/// Accept is enabled if any cell is selected, and isAll reports whether all are; with no cells
	/// isAll stays true while Accept stays disabled.
	/// </summary>
	public void CheckAllSelectedWithEvent(){
		AcceptButton.interactable = false;

		bool isAll = true;

		for (int i = 0; i < cells.Count; i++){
			GiftRequestCell cell = cells[i];
			if(cell.isSelected()){
				AcceptButton.interactable = true;
			}else{
				isAll = false;
			}
		}

		GlobalEventManager.Broadcast<bool>(GlobalEvent.UI_REQUESTS_SELECTION_CHANGED, isAll);
	}
}
