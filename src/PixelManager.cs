using UnityEngine;

public class PixelManager : MonoBehaviour {

	public UISlicedSprite thisSprite;
	UISlicedSprite tempSprite;
	// Use this for initialization
	void Start () {
		tempSprite = thisSprite;
	}
	public void Initialize(){
		Texture2D tex = new Texture2D(1024, 512);
 
        // hookup the texture object to the texture parameter of the shader

        tempSprite.material.mainTexture = tex;
 
        // make a simple pattern, a green diagonal line on a gray background

        for (var y=0; y<tex.height; y++){
            for (var x=0; x<tex.width; x++){
                var newcolor = (y == x)?Color.green:Color.gray;
                tex.SetPixel(x, y, newcolor);    
            }
        }

        // commit the data to the texture object

        tex.Apply();
	}
}
