using UnityEngine;
using UnityEngine.UI;

public class AvatarToGPStracker:MonoBehaviour {
	//Sets Players avatar
	public Image AvatarImage;

	public static int AvatarID;

	public Sprite[] SpritesToSet;

	public static Sprite[] Sprites;

	public void Start() {
		// An empty SpritesToSet keeps the static sprites from an earlier scene. AvatarID must
		// index into them.
		if(SpritesToSet.Length != 0) {
			Sprites = SpritesToSet;
		}
        if (AvatarImage!=null)
        {
			AvatarImage.sprite = Sprites[AvatarID];
		}
	}

	public void SetAvatarID(int i) {
		AvatarID = i;
	}

}
