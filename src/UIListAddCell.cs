using UnityEngine;

public abstract partial class UIList<TCell> where TCell : Component
{
	// A pooled cell when there is one, else a new one from cellPrefab, parented and reset alike.
	protected TCell AddCell()
	{
		if (pooledCells.Count > 0)
			return PopPooledCell();

		TCell cell = Instantiate(cellPrefab);
		cells.Add(cell);
		cell.transform.SetParent(container, false);
		cell.transform.localScale = Vector3.one;
		cell.transform.localRotation = Quaternion.identity;
		return cell;
	}
}
