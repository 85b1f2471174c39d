/*
 * Base for scroll lists that recycle cells. Active cells live under container in cells; removed
 * cells are deactivated, detached and kept in pooledCells, and PopPooledCell brings back the first
 * of them. Subclasses give the cell count and how to fill a cell; Refresh grows or shrinks the
 * active set to that count and redraws each cell. Init must run before any call that touches the
 * container's RectTransform.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract partial class UIList<TCell> : MonoBehaviour where TCell : Component
{
	public Transform container;

	[SerializeField]protected TCell cellPrefab;
	protected List<TCell> cells = new List<TCell>(10);
	protected List<TCell> pooledCells = new List<TCell>(10);

	/// <summary>
	/// A negative size makes that axis of the container 1 unit instead of scaling with the cell
	/// count.
	/// </summary>
	public float cellWidth = -1;
	public float cellHeight = -1;


	private RectTransform rectTransform;



	public abstract int NumberOfCells();
	public abstract void UpdateCell(int index, TCell cell);
	public abstract void UpdateCellInformation(int index, TCell cell);


	protected void Init()
	{
		rectTransform = container.GetComponent<RectTransform>();
	}


	public void Refresh()
	{
		int numCells = cells.Count;
		int numCellsRequired = this.NumberOfCells();
		
		if (numCells < numCellsRequired)
		{
			int cellsToAdd = numCellsRequired - numCells;

			for (int count = 0; count < cellsToAdd; ++count)
				AddCell();
		}
		else if (numCellsRequired < numCells)
		{
			// Always pools index 0, so cells are removed from the front.
			int numCellsToRemove = numCells - numCellsRequired;

			for (int count = 0; count < numCellsToRemove; ++count)
				PushPooledCell(0);
		}

		this.ReloadCells();
		ResetScroll();
	}

	public void ResetScroll()
	{
		rectTransform.anchoredPosition = new Vector3(0.0f, 0.0f, 0.0f);
	}

	public virtual void UpdateContainerSize(){
		Vector2 newSize = new Vector2(0, 0);
		if(cellWidth > -1){
			// e.g. cellWidth 200 with 5 cells makes the container 1000 wide.
			newSize.x = cellWidth * cells.Count;
		}else{
			newSize.x = 1;
		}

		if(cellHeight > -1){
			newSize.y = cellHeight * cells.Count;
		}else{
			newSize.y = 1;
		}
		rectTransform.sizeDelta = newSize;
	}





	public void RemoveAllCells()
	{
		while (cells.Count > 0)
			PushPooledCell(0);
	}

	public void RemoveCell(TCell cell)
	{
		PushPooledCell(this.cells.IndexOf(cell));
	}
	

	public void ClearAllCells()
	{

		// Both lists are emptied before the children and the pooled cells, which sit outside the
		// container, are destroyed, so no list keeps a reference to a destroyed cell.
		foreach (TCell cell in pooledCells)
			Destroy(cell.gameObject);
		cells.Clear();
		pooledCells.Clear();

		for(int i = 0; i < container.childCount; i++)
		{
			Destroy(container.GetChild(i).gameObject);
		}
	}
	
	


	protected void ReloadCells()
	{
		for (int cellIndex = 0; cellIndex < cells.Count; ++cellIndex)
			this.UpdateCell(cellIndex, cells[cellIndex]);
	}
	


	protected void PushPooledCell(int cellIndex)
	{
		cells[cellIndex].gameObject.SetActive(false);
		// Once detached, the cell is no longer among the container's children.
		cells[cellIndex].transform.SetParent(null, false);
		pooledCells.Add(cells[cellIndex]);

		cells.RemoveAt(cellIndex);
		
	}




	protected TCell PopPooledCell()
	{
		pooledCells[0].gameObject.SetActive(true);
		cells.Add(pooledCells[0]);
		pooledCells.RemoveAt(0);

		cells[cells.Count - 1].transform.SetParent(container, false);
			
		cells[cells.Count - 1].transform.localScale = Vector3.one;
		cells[cells.Count - 1].transform.localRotation = Quaternion.identity;

		return cells[cells.Count - 1];
	}
}
