// Stand-in for the native share plugin of the mini-game (ContraShare): a share finishes at once and reports it.
using System;

public class ContraShare
{
	static ContraShare instance;

	public static ContraShare Instance {
		get {
			if (instance == null) {
				instance = new ContraShare();
			}
			return instance;
		}
	}

	/// <summary>Raised when the share sheet is done.</summary>
	public event Action OnFinish;

	public void Share(string message, string url, string imagePath)
	{
		if (OnFinish != null) {
			OnFinish();
		}
	}
}
