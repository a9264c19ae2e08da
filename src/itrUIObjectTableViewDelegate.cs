using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Escape
{
    //=======================================================================================================
    //itrUIObjectTableViewDelegate
    //This interface should be implemented by any class that uses an itrUIObjectTableView class
    //=======================================================================================================
    public interface itrUIObjectTableViewDelegate
    {
        //called when a cell is selected by the user
        void didSelectRowAtIndexPath(int iRow, int iSection);
        //returns the number of rows in the table view
        int numberOfRowsInSection(int iSection);
        //returns the number of sections in the table view
        int numberOfSectionsInTableView();
        //returns the cell to display in the table view
        itrUIObjectTableViewCell cellForRowAtIndexPath(int iRow, int iSection);
        //returns the height of the given cell
        float heightForRowAtIndexPath(int iRow, int iSection);
        //returns the header cell for the given cell
        itrBaseUIObject viewForHeaderInSection(int iSection);
    };//end interface
}//end namespace
