/*
 * Spawns dice from prefabs and styles them. createDie and createDie2 look up the type in the
 * static dList table and instantiate its prefab. They then call setDieMaterial before setColor,
 * because setColor writes into whatever material and shader setDieMaterial left on the die. Custom
 * types registered through addNewDiceType get their material built from image files on first use.
 * That material is cached in the static dMats under a "type-matType" key, so later dice of the
 * same type and material kind share it. deleteDiceType drops both the table entry and those cached
 * materials.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Dice2 : MonoBehaviour {
	// a pseudo-constructor for Dies' material and other resources
	// workaround of private materials reassigning
	
	private GameObject die;
	public GameObject d4;
	/// <summary>
	/// Resources read by setDieMaterial and setColor. sh_hzhzhz is the shader given to metal "i"
	/// dice, and sh_07 is the shader for the color names ending in "2", which also use bg9 and
	/// bg10. trespesosNM is the normal map for a silver d2.
	/// </summary>
	public Shader sh_hzhzhz;
	public Shader sh_07;
	public Shader sh7;
	public Cubemap cubemap1;
	public Material coin_metall;
	public Texture bg1;
	public Texture bg4;
	public Texture bg5;
	public Texture bg9;
	public Texture bg10;
	public Texture bg11;
	public Texture bg12;
	public Texture trespesosNM;
	/// <summary>
	/// The type table is static, so dice types added or removed at runtime are shared by every
	/// Dice2 instance. Entries added through addNewDiceType hold the type's name as the fifth field.
	/// </summary>
	public  static Dictionary<string, string[]> dList = new Dictionary<string, string[]>() {
		// key:	<number of sides>, 
		//		<path to txture>, <path to normal map>, 
		//		<type of material required ( 'itself' or 'color' or 'custom')>, 
		//		<name of a diceValueProcessor script; d0_9 and d% are both from d10 using one script>
		{ "d2",  new[]{ "2", "textures/coin/coin", "NM/coin_NM", "coin", "d2"}						},
		{ "d4",  new[]{ "4", "textures/d4/d4_black", "NM/d4_NM", "i", "d4"}							},
		{ "d6p",  new[]{ "6", "textures/d6d/d6d_black", "NM/d6d_NM", "i", "d6p"}						},
		{ "d6",  new[]{ "6", "textures/d6n/d6n_black", "NM/d6n_NM", "i", "d6"}							},
		{ "d8",  new[]{ "8", "textures/d8/d8_black", "NM/d8_NM", "i", "d8"}							},
		{ "d0_9",new[]{ "10", "textures/d10/d10_2_black", "NM/d10_2_NM", "i", "d10(0-9)"}				},
		{ "d10", new[]{ "10", "textures/d10/d10_black", "NM/d10_NM", "i", "d10"}						},
		{ "d%",  new[]{ "10", "textures/d10p/d10p_black", "NM/d10p_NM", "i", "d%"}						},
		{ "d12", new[]{ "12", "textures/d12/d12_black", "NM/d12_NM", "i", "d12"}						},
		{ "d20", new[]{ "20", "textures/d20/d20_black", "NM/d20_NM", "i", "d20"}						},
		{ "dC",  new[]{ "8", "textures/d8c/d8c_black", "NM/d8c_NM", "i", "dC"}							},
		{ "dF",  new[]{ "6", "textures/dF/dF", "NM/dF_NM", "i", "dF"}									}};
	private Dictionary<string, Material> mats; 
	/// <summary>
	/// Keyed by type name plus "-metall" or "-color", for example "myDie-color". deleteDiceType
	/// clears a type by exactly these two suffixes, so a new key format must be matched there.
	/// </summary>
	private static Dictionary<string, Material> dMats = new Dictionary<string, Material>(); // global creation of materials
	
	void start () {
	}

	/// <summary>
	/// Returns the styled die, or null when the loaded prefab is not a GameObject. An unknown
	/// dieType throws KeyNotFoundException at the first table lookup. "gold" or "silver" send
	/// setDieMaterial into its metal branch, and an empty color skips setColor so the chosen
	/// material keeps its own colors.
	/// </summary>
	public GameObject createDie(string dieType, Vector3 position, Vector3 rotation,float scale, string color){

			// make Die2 Object and adjust it for its type
			
		GameObject dieObject;
			// Built-in types load the prefab named by their key, so d0_9 loads dice_prefabs/d0_9.
			// Custom types reuse the stock prefab for their side count, so a custom type with 6
			// sides loads dice_prefabs/d6.
			if ( dList[dieType][3] != "custom") {
			
			dieObject = Instantiate(Resources.Load("dice_prefabs/"+ dieType)
				, position, Quaternion.identity) as GameObject;
			  }
		else {
			dieObject = Instantiate(Resources.Load( "dice_prefabs/d"+dList[dieType][0])
				, position, Quaternion.identity) as GameObject; 
		}					
		
						if(dieObject != null){
			// Only gold and silver count as metal; every other name, including an empty one, keeps
			// the "color" material path.
			string matType ="color";
						if(color == "gold" || color == "silver"){
							matType ="metall";}
			setDieMaterial(dieObject, matType, dieType);
		
			// Runs after setDieMaterial because the color values are written into the material
			// that call just selected.
			if(color != string.Empty) setColor(dieObject, color, dieType);
						dieObject.transform.position =  position;
			// The prefab was instantiated with the identity rotation, so this Euler rotation
			// becomes the die's starting orientation.
			dieObject.transform.Rotate(rotation);
			// Scale is uniform: a scale of 2 gives localScale (2, 2, 2).
			dieObject.transform.localScale = scale*Vector3.one;
			return dieObject;
			} else return null; 
				}
	/// <summary>
	/// Runs the same steps as createDie, except that scale comes before rotation in the parameter
	/// list and color defaults to "white".
	/// </summary>
	public GameObject createDie2(string dieType, Vector3 position, float scale,Vector3 rotation, string color = "white"){
		
		// make Die2 Object and adjust it for its type
		
		GameObject dieObject;
		if ( dList[dieType][3] != "custom") 
			dieObject = Instantiate(Resources.Load("dice_prefabs/"+ dieType)
				, position, Quaternion.identity) as GameObject;
		else 
			dieObject = Instantiate(Resources.Load( "dice_prefabs/d"+dList[dieType][0])
				, position, Quaternion.identity) as GameObject;
					
		if(dieObject != null){
			string matType = "color";
			if(color == "gold" || color == "silver")
				matType = "metall";
		
		setDieMaterial(dieObject, matType, dieType);
		
		if(color != string.Empty) 
			setColor(dieObject, color, dieType);
		
		dieObject.transform.position =  position;
		dieObject.transform.Rotate(rotation);
		dieObject.transform.localScale = scale*Vector3.one;
		
		return dieObject;
		} else return null; 
	}
		/// <summary>
		/// Selects a material from the table's fourth field joined to matType. An "i" die with
		/// "color" keeps its prefab material untouched. "coin" with "color" matches no case and
		/// likewise keeps its material.
		/// </summary>
		private void setDieMaterial(GameObject dieObject, string matType, string dieType){
		
		if((dList[dieType][3]=="i")&& matType=="color") return;
		WWW image;
			// matName is read only in the two custom branches, and for custom types both
			// assignments give custom_mat.
			string matName ="d_mat";
		if((dList[dieType][3]=="i") && matType =="metall") matName = "d_metall_mat";
		if((dList[dieType][3]=="coin") && matType =="metall") matName = "coin_metall_mat";
		if((dList[dieType][3]=="custom") &&matType =="metall") matName = "custom_mat";
		if((dList[dieType][3]=="custom") && matType != "metall") matName = "custom_mat";
		// Example: d6 with gold yields "i-metall", and a custom type with red yields
		// "custom-color".
		switch(dList[dieType][3] +"-"+ matType){
			
		case 	"i-metall":
			// Reading renderer.material gives this die its own material instance, so changing the
			// shader does not affect other dice built from the same prefab.
			dieObject.renderer.material.shader = sh_hzhzhz; 
			dieObject.renderer.material.SetFloat("_Shininess", 1);
			dieObject.renderer.material.SetTexture( "_Cube", cubemap1 );
			break;
			
		case 	"coin-metall":
			// A gold or silver d2 takes the coin_metall asset directly, and setColor later adds
			// coin-specific values only for silver.
			dieObject.renderer.material = coin_metall ;	
			break;
			
		case 	"custom-metall":
			// A cache hit skips the file reads, so the images are loaded once per type and
			// material kind.
			if (dMats.ContainsKey(dieType + "-" + matType)){
				dieObject.renderer.material = dMats[dieType + "-" + matType];
			}
			else{
				Material mat = Instantiate(Resources.Load("Materials/"+  matName)) as Material;
				Texture2D texture = new Texture2D(256, 256, TextureFormat.ARGB32, false);
				image = new WWW("file://" + dList[dieType][1]);
				// Waits until the file has been read before its pixels are copied into the
				// texture.
				while(!image.isDone) {}
				image.LoadImageIntoTexture(texture);
				mat.SetTexture("_MainTex", texture );
				
				texture = new Texture2D(512, 512, TextureFormat.ARGB32, false);
				image = new WWW("file://" + dList[dieType][2]);
				while(!image.isDone) {}
				image.LoadImageIntoTexture(texture);	
				mat.SetTexture("_BumpMap", texture );
				
				// Add cannot meet an existing key here, because this branch runs only when
				// ContainsKey was false.
				dMats.Add( dieType + "-" + matType, mat);
				dieObject.renderer.material = mat;
				image = null;
			}
			break;	
			
		// Builds the material the same way as the metal branch, but the main image goes to a
		// different texture slot, as the check below decides.
		case 	"custom-color":
			if (dMats.ContainsKey(dieType + "-" + matType)){
				dieObject.renderer.material = dMats[dieType + "-" + matType];
			}
			else{
				Material mat = Instantiate(Resources.Load("Materials/"+  matName)) as Material;
				Texture2D texture = new Texture2D(256, 256, TextureFormat.ARGB32, false);
				image = new WWW("file://" + dList[dieType][1]);
				while(!image.isDone) {}
				image.LoadImageIntoTexture(texture);
				
				// matType is "color" here, so this test is never true and the texture always goes
				// to _Texture2.
				if(matType == "metall")
				mat.SetTexture("_MainTex", texture );
				else mat.SetTexture("_Texture2", texture );
				
				
				image = new WWW("file://" + dList[dieType][2]);
				texture = new Texture2D(512, 512, TextureFormat.ARGB32, false);
				while(!image.isDone) {}
				image.LoadImageIntoTexture(texture);	
				mat.SetTexture("_BumpMap", texture );
				
				dMats.Add(dieType + "-" + matType, mat);
				dieObject.renderer.material = mat ;
				image = null;
			}
			
			break;			
		}
		
		
	}
	/// <summary>
	/// Writes colors into the die's current material. The plain colors and the wood and granite
	/// textures put gallery.trValue into the alpha of _Color and choose a contrasting _Color2.
	/// Names ending in "2" switch to sh_07 and use fully opaque colors. An unknown name gets the
	/// same values as "white".
	/// </summary>
	private void setColor(GameObject die, string color, string dieType){
		
		// color specification if any
		switch (color)
		{	case "gold":
				if(dieType != "d2"){
					die.renderer.material.SetColor("_ReflectColor", new Color(1f, 0.8f, 0.4f,1.0f));
					die.renderer.material.SetColor("_SpecColor", new Color(1f, 0.95f, 0.85f,1.0f));
			die.renderer.material.SetColor("_Color", new Vector4(0.27f, 0.15f, 0.0f, 1));
				}
				break;
			case "silver":
				if(dieType != "d2")
				{
					die.renderer.material.SetColor("_ReflectColor", new Color(0.9f, 0.9f, 0.9f,1.0f));
					die.renderer.material.SetColor("_SpecColor", new Color(0.5f, 0.5f, 0.5f,1.0f));
					die.renderer.material.SetColor("_Color", new Vector4(0.1f, 0.1f, 0.1f, 1));
				}
				else{
					// A silver d2 drops its main texture and takes trespesosNM as its normal map,
					// leaving a grey reflective coin.
					die.renderer.material.SetTexture( "_MainTex", null);
					die.renderer.material.SetTexture( "_BumpMap", trespesosNM);
					die.renderer.material.SetColor("_Color", new Vector4(0.4f, 0.4f, 0.4f, 1));
					die.renderer.material.SetColor("_ReflectColor", new Color(0.6f, 0.6f, 0.6f,1.0f));
				}
				break;
			case "green":	//10 colours
				 die.renderer.material.SetColor("_Color", new Vector4(0f, 0.5f, 0.05f, gallery.trValue));
				die.renderer.material.SetColor("_Color2", Color.white);
			break;
			case "azure":	//10 colours
				 die.renderer.material.SetColor("_Color", new Vector4(0.12f, 0.75f, 1f, gallery.trValue));
				die.renderer.material.SetColor("_Color2", Color.white);
				break;	
			case "yellow":	//10 colours
				 die.renderer.material.SetColor("_Color", new Vector4(0.6f, 0.6f, 0.06f, gallery.trValue));
				die.renderer.material.SetColor("_Color2", Color.black);
				break;	
			case "gray":	//10 colours
				 die.renderer.material.SetColor("_Color", new Vector4(0.5f, 0.5f, 0.5f, gallery.trValue));
				die.renderer.material.SetColor("_Color2", Color.black);
				break;	
			case "magenta":	//10 colours
				 die.renderer.material.SetColor("_Color", new Vector4(0.4f, 0.1f, 0.8f, gallery.trValue));
				die.renderer.material.SetColor("_Color2", Color.black);
				break;	
			case "orange":	//10 colours
				 die.renderer.material.SetColor("_Color", new Vector4(1f, 0.4f, 0.12f, gallery.trValue));
				die.renderer.material.SetColor("_Color2", Color.black);
			break;	
			
			case "blue":	//10 colours
				 die.renderer.material.SetColor("_Color", new Vector4(0f, 0f, 0.6f, gallery.trValue));
				die.renderer.material.SetColor("_Color2", Color.white);
				break;
			case "black":	//10 colours
				 die.renderer.material.SetColor("_Color", new Vector4(0f, 0f, 0f, gallery.trValue));
				die.renderer.material.SetColor("_Color2", Color.white);
				break;
			case "red":	//10 colours
				 die.renderer.material.SetColor("_Color", new Vector4(0.6f, 0.0f, 0.0f, gallery.trValue));
				die.renderer.material.SetColor("_Color2", Color.white);
				break;
			case "white":	//10 colours
				 die.renderer.material.SetColor("_Color", new Vector4(1f, 1.0f, 1.0f, gallery.trValue));
				die.renderer.material.SetColor("_Color2", Color.black);
				break;
			case "wood":
				// Replaces the main texture with a fixed image and sets _Color to white, with
				// gallery.trValue still applied as alpha.
				die.renderer.material.SetTexture( "_MainTex", bg4);
				die.renderer.material.SetColor("_Color",new Vector4(1f, 1.0f, 1.0f, gallery.trValue));
				die.renderer.material.SetColor("_Color2", Color.white);
			break;
			case "granite":
				die.renderer.material.SetTexture( "_MainTex", bg5 );	//10 colours
				die.renderer.material.SetColor("_Color", new Vector4(1f, 1.0f, 1.0f, gallery.trValue));
				die.renderer.material.SetColor("_Color2", Color.white);
				break;
			case "wood2":
				die.renderer.material.SetTexture( "_MainTex", bg11);
				die.renderer.material.SetColor("_Color", new Vector4(1f, 1.0f, 1.0f, gallery.trValue));
				die.renderer.material.SetColor("_Color2", Color.black);
			break;
			case "granite2":
				die.renderer.material.SetTexture( "_MainTex", bg12);
				die.renderer.material.SetColor("_Color", new Vector4(1f, 1.0f, 1.0f, gallery.trValue));
				die.renderer.material.SetColor("_Color2", Color.blue);
				break;
		case "red2":	//10 colours
			// Switching to sh_07 on this die's material instance, then loading bg9 into _MainTex
			// and bg10 into _Tex2, is the pattern shared by the "2" color names.
			die.renderer.material.shader = sh_07;
			die.renderer.material.SetTexture( "_MainTex", bg9);
			die.renderer.material.SetTexture( "_Tex2", bg10);
			die.renderer.material.SetColor("_Color", new Color(0.7f,0,0,1));
			die.renderer.material.SetColor("_Color2", new Color(1,1,0.5f,1));
			break;	
		case "viol2":	//10 colours
			die.renderer.material.shader = sh_07;
			die.renderer.material.SetTexture( "_MainTex", bg9);
			die.renderer.material.SetTexture( "_Tex2", bg10);
			die.renderer.material.SetColor("_Color", new Color(0.2f,0,0.4f,1));
			die.renderer.material.SetColor("_Color2", new Color(0.9f,0.75f,1,1));
			break;	
		case "blue2":	//10 colours
			die.renderer.material.shader = sh_07;
			die.renderer.material.SetTexture( "_MainTex", bg9);
			die.renderer.material.SetTexture( "_Tex2", bg10);
			die.renderer.material.SetColor("_Color", new Color(0,0,0.7f,1));
			die.renderer.material.SetColor("_Color2", new Color(0.4f,0.9f,1,1));
			break;	
		case "yellow2":	//10 colours
			die.renderer.material.shader = sh_07;
			die.renderer.material.SetTexture( "_MainTex", bg9);
			die.renderer.material.SetTexture( "_Tex2", bg10);
			die.renderer.material.SetColor("_Color", new Color(0.65f,0.7f,0,1));
			die.renderer.material.SetColor("_Color2", new Color(1,1,1,1));
			break;	
		case "granate2":	//10 colours
			// granate2 and black2 set no _MainTex, so they keep whatever main texture the material
			// already had.
			die.renderer.material.shader = sh_07;
			die.renderer.material.SetTexture( "_Tex2", bg10);
			die.renderer.material.SetColor("_Color", new Color(0.2f,0,0,1));
			die.renderer.material.SetColor("_Color2", new Color(1,0.7f,0.7f,1));
			break;	
		case "black2":	//10 colours
			die.renderer.material.shader = sh_07;
			die.renderer.material.SetTexture( "_Tex2", bg10);
			die.renderer.material.SetColor("_Color", new Color(0,0,0,1));
			die.renderer.material.SetColor("_Color2", new Color(1,1,1,1));
			break;
		case "green2":	//10 colours
			die.renderer.material.shader = sh_07;
			die.renderer.material.SetTexture( "_MainTex", bg9);
			die.renderer.material.SetTexture( "_Tex2", bg10);
			die.renderer.material.SetColor("_Color", new Color(0.1f,0.4f,0,1));
			die.renderer.material.SetColor("_Color2", new Color(0,1,0.95f,1));
			break;
		// Any name not listed lands here and gets the "white" values.
		default:	//10 colours
			die.renderer.material.SetColor("_Color", new Vector4(1f, 1.0f, 1.0f, gallery.trValue));
			die.renderer.material.SetColor("_Color2", Color.black);
			break;
		}
	}
	/// <summary>
	/// Example: addNewDiceType("myDie", 6, txt, nm) stores {"6", txt, nm, "custom", "myDie"}, so
	/// createDie("myDie", ...) loads dice_prefabs/d6. A name already in the table makes
	/// Dictionary.Add throw ArgumentException; otherwise the method returns true.
	/// </summary>
	public bool addNewDiceType(string dName, int dType, string pathTXT, string pathNM) {
		dList.Add(dName, new string[] { dType+"", pathTXT, pathNM, "custom", dName });
		return true;
	}
	/// <summary>
	/// Returns true whether or not the name existed, since Remove on a missing key does nothing.
	/// Built-in types can be removed as well, and because dList is static this affects every Dice2
	/// instance. A later createDie for the removed name throws.
	/// </summary>
	public bool deleteDiceType(string dName) {
		dList.Remove(dName);
		dMats.Remove(dName + "-metall");
		dMats.Remove(dName + "-color");
		return true;
	}
}
