using UnityEngine;
using System.Collections;

/// <summary>
/// Asks the game's server to send the player's invite mails, then lets the startup queue go on.
/// </summary>
public static class BatchEmailSender
{
	public static void sendEmailBatch(MenuController menu)
	{
		LoadingController.display();
		menu.StartCoroutine(send());
	}

	private static IEnumerator send()
	{
		WWWForm form = new WWWForm();
		form.AddField("user_id", DataController.instance.user_id);
		form.AddField("pass", DataController.instance.pass);
		WWW www = new WWW(Constants.urlGetBatch, form);
		yield return www;
		LoadingController.hide();
		Debug.Log(string.IsNullOrEmpty(www.error) ? "email batch sent" : "email batch failed: " + www.error);
		MenuController.executeNextStartupAction();
	}
}
