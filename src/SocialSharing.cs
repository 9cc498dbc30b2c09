/*
 * Shares text and screenshots to Facebook from an object that survives scene loads and initialises
 * the SDK on Awake. ShareFacebook posts a feed story, which links to the store when it is given no
 * link of its own. TakeScreenshot uploads the current screen as a photo. Its callback then posts a
 * story with the remembered text and the photo's link.
 */
using UnityEngine;
using Facebook;
using System.Collections.Generic;
using System;

public class SocialSharing : MonoBehaviour
{
	const string URL = "https://itunes.apple.com/fi/app/retry/id853027301";

	static SocialSharing _instance;
	public static SocialSharing Instance { get { return _instance; } }

	/// <summary>
	/// Text of the latest share; TakeScreenshot sets it and PhotoPosted reads it when the upload
	/// answers, so a second screenshot before then replaces the first text.
	/// </summary>
	string shareText;

	void Awake () {
		DontDestroyOnLoad(this);
		_instance = this;
		FB.Init(OnFBInit, OnHideUnity);
	}

	void Update()
	{
	}

	public void ShareFacebook(string content)
	{
		// Passes empty link name, link and caption; the empty link is then swapped for the store
		// link.
		ShareFacebook(content,String.Empty,String.Empty,String.Empty);
	}

	public void ShareFacebook(string content, string linkName, string url, string linkCaption)
	{
		Utils.DebugLog("SocialSharing:: isConnected = " + FB.IsLoggedIn);
		Utils.DebugLog("SocialSharing:: Sharing text " + content);
		// Without a link of its own the post links to the store.
		if (url == String.Empty) url = URL;
		shareText = content;
		FB.Feed( string.Empty, url, linkName, linkCaption, content );
	}

	void OnFBInit()
	{
		Utils.DebugLog("SocialSharing:: FB.init ok");
	}
	
	void OnHideUnity(bool gameShown)
	{
		Utils.DebugLog(string.Format("SocialSharing:: Unity goes {0}", gameShown ? "visible":"hidden"));
	}


	public void TakeScreenshot(string text)
	{
		Utils.DebugLog("SocialSharing:: TakeScreenshot started: " + text);
		shareText = text;
		int width = Screen.width;
		int height = Screen.height;
		Texture2D screenshot = new Texture2D(width,height, TextureFormat.RGB24, false);
		// Copies the whole screen into a texture of the same size, which is encoded as PNG and
		// destroyed, so only the bytes remain for the upload.
		screenshot.ReadPixels( new Rect(0,0, width,height), 0, 0 );
		screenshot.Apply();
		byte[] screenshotBytes = screenshot.EncodeToPNG();
		Destroy(screenshot);
		Utils.DebugLog("SocialSharing:: TakeScreenshot screenshot.Length : " + screenshotBytes.Length);
		WWWForm wwwForm = new WWWForm();
		wwwForm.AddBinaryData("image",screenshotBytes, "RETRY.png");
		// The PNG goes up as a form field named image to the logged-in user's photos, and
		// PhotoPosted receives the reply.
		FB.API("me/photos", HttpMethod.POST, PhotoPosted, wwwForm);
	}
	
	void PhotoPosted(FBResult result)
	{
		Utils.DebugLog("SocialSharing:: PhotoPosted");
		if (result.Error == null)
		{
			Utils.DebugLog("SocialSharing:: PhotoPosted success result : " + result.Text);
			Dictionary<string, object> resultData = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<Dictionary<string,object>>(result.Text);
			
			Utils.DebugLog("SocialSharing:: PhotoPosted success data   : " + resultData);
			string url = string.Empty;
			// Without a link in the reply, url stays empty and ShareFacebook falls back to the
			// store link.
			if(resultData.ContainsKey("link")) // try get the url for photo 
			{
				url = (string)resultData["link"];
			}

			// The store link is passed as the caption of the story.
			ShareFacebook(shareText,"RETRY",url,URL); 
		}
		else
			Utils.DebugLog("SocialSharing:: PhotoPosted error: " + result.Error);
	}


	void LoginFacebook()
	{
	}


	void fbLoginCallback(FBResult result)
	{
	}


}
