/*
 * Tracks one spawned die and lets it be frozen in place and released. freezeDie makes the
 * rigidbody kinematic, saves the current color in die.dieColor, and dims one material property
 * chosen by the color field. unfreezeDie writes the saved color back to that same property, so
 * freeze must come first and color must not change between the two calls.
 */
using UnityEngine;
using System.Linq;
/// <summary>
/// Wraps a spawned die object together with its Die component and per-roll state; the constructor
/// takes the Die component from the object and keeps the index of its dice group.
/// </summary>
public class RollingDie {
	public GameObject gameObject;
	public Die die;
	public bool frozen;
	public bool sleeping;
	public bool isSucc;
	public float transparency;
	public bool unsuccessful;
	public string connectedTo;
	private Shader prevShader;
	public string color= "red";
	public int step=-1;
	public bool sleep;
	public int tableNum;
	public string type;
	public int grp;
	public int bModifier;
	
	public RollingDie(GameObject gameObject, string type, int grp=0){
		this.gameObject = gameObject;
		this.type= type;
		this.grp = grp;
		// GetComponent with typeof(Die) also returns subclasses such as Die_d10, so their own
		// dieVal is used.
		die = (Die)gameObject.GetComponent(typeof(Die));
	}
	public bool rolling {
		get{return die.rolling;}
	}
	public string value {
		get{return die.type;}
	}
	public void showSuccesses(){
	}
	public void unfreezeDie(){
		gameObject.rigidbody.isKinematic = false;
		die.isFrozen = false;
		if(color == "gold" || color == "silver"){
			die.renderer.material.SetColor("_ReflectColor", new Vector4( die.dieColor.r, die.dieColor.g, die.dieColor.b,1));
		}
		else if (gallery.noTrColors.Contains(color)) {
			
			die.renderer.material.SetColor("_Color2", new Vector4( die.dieColor.r, die.dieColor.g, die.dieColor.b,1));
		}
		else{
			die.renderer.material.SetColor("_Color", new Vector4( die.dieColor.r, die.dieColor.g, die.dieColor.b,1));
		}

	}
	public void freezeDie(){
		gameObject.rigidbody.isKinematic = true;
		die.isFrozen = true;
			if(color == "gold" || color == "silver" ){
				die.dieColor = die.renderer.material.GetColor("_ReflectColor"); 
				// Dividing by three darkens the reflection: (1, 0.8, 0.4) becomes about (0.33,
				// 0.27, 0.13).
				die.renderer.material.SetColor("_ReflectColor", new Vector4(die.dieColor.r/3, die.dieColor.g/3, die.dieColor.b/3,1));
			}
			else if (gallery.noTrColors.Contains(color)) {
				die.dieColor = die.renderer.material.GetColor("_Color2");
			die.renderer.material.SetColor("_Color2", new  Vector4(0.2f, 0.2f, 0.2f,1));
			}
			else{
				die.dieColor = die.renderer.material.color;
			// Other colors keep their RGB and drop only the alpha, to 0.3. unfreezeDie then sets
			// the alpha to 1, not to the saved value.
			die.renderer.material.SetColor("_Color", new  Vector4(die.dieColor.r, die.dieColor.g, die.dieColor.b,0.3f));
			}

			}
			}
