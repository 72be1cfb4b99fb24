/*
 * Opens the device's mail handler with a prefilled address, subject and body, or opens the
 * configured web link.
 */
using UnityEngine;

public class Email : MonoBehaviour {
	
	public string email = "feedback@game.example";
	public string subject = "User Feedback of Frog U";
	public string content = "I want to feedback";
	public string link = "http://game.example";
	
	public void SendEmail() {
		string body = EscapeURL(content);
		Application.OpenURL("mailto:" + email + "?subject=" + EscapeURL(subject) + "&body=" + body);
	}

	public void OpenLink() {
		Application.OpenURL (link);
	}
	
	string EscapeURL (string url) {
		return WWW.EscapeURL(url).Replace("+","%20");
	}
}
