using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Escape
{
    //=======================================================================================================
    //itrUIObjectTextBoxDelegate
    //This interface should be implemented by any class that uses an itrUIObjectTextBox class
    //=======================================================================================================
    public interface itrUIObjectTextBoxDelegate
    {
        //Called when the keyboard closes
        void onKeyboardClosed(itrUIObjectTextBox sender, string text);
    };//end interface
}//end namespace
