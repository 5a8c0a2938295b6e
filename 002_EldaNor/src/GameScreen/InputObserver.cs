/*
 * Callbacks invoked when stick, d-pad or button input finishes.
 */
using EldaNor.Player;

namespace EldaNor.GameScreen
{
	public interface InputObserver
	{
		void LeftStickComplete();
		void DPadComplete();
		void AButtonPress();
		void BButtonPress();
	}
}
