// The scene: the remote message (ad) with its close and tap buttons (they call MainState, which finds the
// objects "RemoteMessaging" and "Message"), the pixel texture's sliced sprite, SampleInfo and CameraFade.
using UnityEngine;

public static partial class Scene
{
	static partial void BuildOthers ()
	{
		RemoteMessagingManager messaging = Add<RemoteMessagingManager> (Root ("RemoteMessaging"));
		messaging.message = Button (messaging.gameObject, "Message", Main.gameObject, "adTapped");
		Add<MessageResponder> (messaging.message).link = "http://www.example.com/mantra-offer";
		Button (messaging.message, "CloseMessage", Main.gameObject, "closeAdTapped");
		Overlays.Add (messaging.gameObject);

		PixelManager pixels = Add<PixelManager> (Root ("PixelManager"));
		pixels.thisSprite = Add<UISlicedSprite> (Child (pixels.gameObject, "PixelSprite"));
		pixels.thisSprite.material = new Material (Shader.Find ("Unlit/Transparent Colored"));

		Add<CameraFade> (Roots.Find (root => root.name == "UI Root"));
		Add<SampleInfo> (Root ("SampleInfo"));
	}
}
