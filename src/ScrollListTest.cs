/*
 * Test list whose cell count comes from an input field; OnCreateList destroys any existing cells
 * and rebuilds that many, each labelled with its index.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollListTest : UIList<ScrollCellTest>
{
    public InputField numCellsInput;

    public override int NumberOfCells()
    {
        int numCells;
        // TryParse leaves 0 for non-numeric text, so the list then has no cells.
        int.TryParse(numCellsInput.text, out numCells);

        return numCells;
    }

    public override void UpdateCell(int index, ScrollCellTest cell)
    {
        cell.cellLabel.text = "Cell: " + index;
    }

    public override void UpdateCellInformation(int index, ScrollCellTest cell)
    {
    }

    public void OnCreateList()
    {
        Init();
        int numCells;
        int.TryParse(numCellsInput.text, out numCells);

        // Zero or negative input leaves the current cells as they are.
        if (numCells > 0)
        {
            ClearAllCells();
            Refresh();
        }
    }
}
