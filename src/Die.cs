using UnityEngine;
using System.Collections;

public class Die :MonoBehaviour {
	public Vector3 dieAngles;
	public string type;			// type of die
	public Die die;
	public  Shader origShader;
	public Shader highlightSuccShader;
	private float vel;
	public  bool unsuccessful;
	public bool isFrozen;
	
	public Color dieColor;
	public  int Value = -1;
	public int accuracy = 100;
	public AudioClip dice5;
	public AudioClip dice2;
	public AudioClip dice8;
	public AudioClip dice1;
	public AudioClip dice3;
	public AudioClip dice4;
	public AudioClip[] dices;
	
	private bool isSucceeding = false;
	
	private void Awake(){
		origShader = renderer.material.shader;
		highlightSuccShader = Shader.Find("Self-Illumin/VertexLit");
		dices = new[]{dice2,dice5,dice8,dice1,dice3};
	}

	/// <summary>
	/// Counts as rolling when the squared speed or squared spin is above 0.01, that is above 0.1 in
	/// magnitude.
	/// </summary>
	public bool rolling {
		get{return rigidbody.velocity.sqrMagnitude > 0.01f || rigidbody.angularVelocity.sqrMagnitude > 0.01f;}
	}
	public int getVal {
		get{return dieVal(transform.eulerAngles, accuracy);}
	}
	/// <summary>
	/// The base die returns the last cached Value; subclasses work the face out from the angles.
	/// </summary>
	public virtual int dieVal(Vector3 dieAngles, int accuracy){
		return Value;	
	}
	private void OnCollisionEnter(Collision collision){
		if(rolling){									// если бросок
			// Volume scales with speed: a speed of 10 gives sqrt(100/1000), about 0.32.
			vel = Mathf.Sqrt(rigidbody.velocity.sqrMagnitude / 1000);		// вычислить громкость единичных столкновений
			// The shared timestamp limits sounds to one every 0.01 s across all dice, so many hits
			// at once do not stack.
			if(demo.useSound && Time.time - demo.sound_time > 0.01f){		// если в настройках разрешено - 
				
				if(collision.transform != null 						// проиграть звук при столкновении с 
				   && collision.transform.tag == "die" && rolling){				// одним кубиком
					
					soundOnCollision(vel);
					
				}
				if(collision.transform != null 						// если со стенкой
				   && collision.transform.tag == "wall" && rolling){		// проиграть тихий звук 
					
					soundOnCollision(vel/2);
					
				}
				demo.sound_time = Time.time;
			}	
			if(demo.useVibration && rolling && Time.time - demo.vibro_time > 0.1f && vel > 0.5f){
				// && binds tighter than ||, so the null check guards only the die test and not the
				// wall test.
				if(collision.transform != null && collision.transform.tag == "die" || collision.transform.tag == "wall"){
				demo.vibrate();
					demo.vibro_time = Time.time;
				}
			}
		}
	}
	
	void FixedUpdate(){
		if(transform.tag == "die"){
			// A die that leaves the table is put back near the centre. The z limit narrows when
			// there is an ad strip or a narrow screen.
			if (Mathf.Abs (transform.position.x) > demo.urBound.x+1  ||
	    		Mathf.Abs (transform.position.z) > demo.urBound.z+1 - 
				((demo.adsHeight >0)?(17.2*demo.adsHeight/Screen.height):0) - ((demo.useNarrowScreen)?2:0) ||
			    Mathf.Abs (transform.position.y) > 10) {
				transform.position = new Vector3(Random.value,1+Random.value,Random.value);
			}
		}
		if (!rolling) {
				// The face is read only once the die is almost still, so Value keeps the last
				// resting face while the die rolls.
				Value = dieVal (transform.eulerAngles, accuracy);
			}
	}
	
	
	
	public void soundOnCollision(float vel){
		audio.clip = dices[Random.Range(0,dices.Length)];
		audio.volume = Mathf.Min(vel,1) ;    
		audio.PlayOneShot(audio.clip);
	}
	public void showSuccesses(){			// показать успех - для резервного показа
		
		// A highlight still running is stopped, so that it does not end this one early.
		StopCoroutine("showSucc");
		StartCoroutine("showSucc");
	}
	
	IEnumerator showSucc(){
		// After a stopped highlight the flag is still set, and this one starts a frame later.
		if (isSucceeding) {
				yield return null;
		}
		isSucceeding = true;
		if (origShader == null) {	origShader = renderer.material.shader;}
		renderer.material.shader = highlightSuccShader;
	
		yield return new WaitForSeconds(2f);
		renderer.material.shader = origShader;
		isSucceeding = false;
	}
	
	public void kickDie(Vector3 dir){		// толкнуть кубик, слегка его развернув, кидаем короутину
		StartCoroutine(kickDieCoroutine(dir));
	}
	public void kickDie(){				// или, если без аргумента, то уже с другими параметрами
		StartCoroutine(kickDieCoroutine(Vector3.zero));
	}
	
	IEnumerator kickDieCoroutine(Vector3 dir){
		// With no direction given, a random push is built: the sideways parts are 0.2 to 1 in
		// either direction, the vertical part is -0.4 times 1.8 to 2.8, and the whole is scaled by
		// -30.
		if (dir==Vector3.zero)
			dir = new Vector3((Mathf.Sign(Random.value - 0.5f) * Random.Range(0.2f, 1f)), 
			                 -0.4f*(Random.value+1.8f),
							  Mathf.Sign(Random.value - 0.5f) * Random.Range(0.2f, 1f))*(-30);
		rigidbody.AddForce(dir, ForceMode.Impulse);		// приложить силу, толкнув куб вниз
		// The short wait lets the impulse take effect before the die is turned.
		yield return new WaitForSeconds (0.05f);	// подождать и увеличить его угловую скорость
		demo.newRoll = true;	// начинаем новый бросок
		rigidbody.rotation = Random.rotation;		// развернуть его
		transform.eulerAngles = new Vector3 (Random.Range(0,360), Random.Range(0,360), Random.Range(0,360));	// развернуть его
		rigidbody.AddTorque(new Vector3(Random.value-0.5f, Random.value-0.5f, Random.value-0.5f)*200, ForceMode.Impulse);	
	}	// отвечает за "матерчатый" эффект, дает кубику случайную угловую скорость
}

public class Die_d10 : Die {
	
	public override int dieVal(Vector3 dieAngles, int accuracy){
		Vector3 dA = dieAngles;
		int acc = accuracy;
		
		// Angles are compared in tenths of a degree, so the default accuracy of 100 allows 10
		// degrees either way. Face 10 allows z near 0 or near 3600 because the angle wraps around
		// at 360.
		if(Mathf.Abs(Mathf.Round(dA.x*10) - 466)<acc){
			if(Mathf.Abs(Mathf.Round(dA.z*10))<acc | Mathf.Abs(Mathf.Round(dA.z*10) - 3600)<acc  ) return 10;
		}
		if(Mathf.Abs(Mathf.Round(dA.x*10) - 3472)<acc && Mathf.Abs(Mathf.Round(dA.z*10) - 1348)<acc){ return 1;}
		if(Mathf.Abs(Mathf.Round(dA.x*10) - 3239)<acc && Mathf.Abs(Mathf.Round(dA.z*10) - 3283)<acc){ return 2;}
		if(Mathf.Abs(Mathf.Round(dA.x*10) - 359)<acc && Mathf.Abs(Mathf.Round(dA.z*10) - 2120)<acc){ return 3;}
		if(Mathf.Abs(Mathf.Round(dA.x*10) - 128)<acc && Mathf.Abs(Mathf.Round(dA.z*10) - 452)<acc){ return 4;}
		if(Mathf.Abs(Mathf.Round(dA.x*10) - 3472)<acc && Mathf.Abs(Mathf.Round(dA.z*10) - 2252)<acc){ return 5;}
		if(Mathf.Abs(Mathf.Round(dA.x*10) - 3239)<acc && Mathf.Abs(Mathf.Round(dA.z*10) - 317)<acc){ return 6;}
		if(Mathf.Abs(Mathf.Round(dA.x*10) - 359)<acc && Mathf.Abs(Mathf.Round(dA.z*10) - 1480)<acc){ return 7;}
		if(Mathf.Abs(Mathf.Round(dA.x*10) - 131)<acc && Mathf.Abs(Mathf.Round(dA.z*10) - 3150)<acc){ return 8;}
		if(Mathf.Abs(Mathf.Round(dA.x*10) - 3134)<acc && Mathf.Abs(Mathf.Round(dA.z*10) - 1800)<acc){ return 9;}
		
		// -1 means the resting angles match no face.
		return -1;
	}
	
}
