/*
 * Scripts the game up to the buy popup, then checks that its first button's target graphic takes
 * raycasts yet has no vertices while its Image holds a four-vertex quad. It then clicks No, which
 * closes both popup and store.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ClickableTests
{
	[Fact]
	public void ThePopupButtonsHitAreaTakesTheClickAndDrawsNothing()
	{
		Game.Start();
		Game.Run("wait 1", "click CLOSE", "wait 1", "call MenuController.buttonPlaynowClicked false", "wait 1", "click NEXT BIKE", "click BUY");
		Button no = Object.FindObjectOfType<PopupController>().GetComponentInChildren<Button>();
		var hitArea = (Clickable)no.targetGraphic;
		Assert.True(hitArea.raycastTarget);
		Assert.Empty(hitArea.vertices);
		Assert.Equal(4, no.GetComponentInChildren<Image>().vertices.Count);

		Game.Run("click No");
		Assert.False(PopupController.isOpen);
		Assert.False(StoreController.isOpen);
	}
}
