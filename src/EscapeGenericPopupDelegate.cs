using Escape;

namespace Escape
{
    //=======================================================================================================
    //EscapeGenericPopupDelegate
    //Interface to implement to know when a generic popup is finished
    //=======================================================================================================
	public interface EscapeGenericPopupDelegate
	{
		/// <summary>
		/// Called when the user accepts the popup.
		/// </summary>
		void popupOkPressed();
		void popupCancelPressed();
	}
}
