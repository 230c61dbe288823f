/*
 * Plays flipbook animations on this object's material. Awake loads each animation's frames from
 * Resources by name, Update advances frames at fps, and PlayAnim switches animation. A non-looping
 * animation plays once, then returns to the one that was playing before it. The object can also
 * turn each frame to face a camera.
 */
using UnityEngine;

public class SpriteAnim : MonoBehaviour {
	
	[System.Serializable]
	public class SAnimation{
		public string name;
		[HideInInspector]
		public Texture2D[] textures;
		public string prefix;
		public int firstFrame;
		public int lastFrame;
		public int digitLen;
		public string suffix;
	}
	

	public int fps;			
	public bool bLoop = true;
	public bool bFaceCamera = true;
	public SAnimation[] anims;
	public string defaultAnim;
	public Camera faceCamera;
	
	private int currAnim;
	private int currFrame;
	
	private float frameTimer;
	private float fpsTime;
	
	private int prevAnim;
	
	void Awake()
	{
		string str;
		int first, last, digitDiv, i;
		
		for(int j=anims.Length-1; j>=0; j--)
		{
			digitDiv = 1;
			// Sets digitDiv to 10 to the power digitLen - 1, so digitLen 4 gives 1000.
			for(i=anims[j].digitLen-1; i>0; i--)
				digitDiv *= 10;
			first = anims[j].firstFrame;
			last = anims[j].lastFrame;
			anims[j].textures = new Texture2D[last-first+1];
			
			for(i=first; i<=last; i++)
			{
				str = anims[j].prefix;
				int div = digitDiv;
				// Adds a zero for each leading place the frame number doesn't reach. With digitLen
				// 3, frame 7 becomes "007" and frame 42 becomes "042".
				for(int k=anims[j].digitLen-1; k>0; k--)
				{
					if(i/div != 0)
						break;
					str = str + "0";
					div /= 10;
				}
				str = str + i + anims[j].suffix;
				anims[j].textures[i-first] = (Texture2D)Resources.Load(str);
				if(!anims[j].textures[i-first])
					Debug.Log("ERROR loading " + str);
			}
		}
	}

	// Use this for initialization
	void Start () {
		if(!faceCamera)
			faceCamera = Camera.main;
		prevAnim = 0;
		currAnim = 0;
		currFrame = 0;
		fpsTime = 1f / fps;
		frameTimer = fpsTime;
		
		if(anims.Length == 0)
		{
			enabled = false;
			Debug.LogError("SpriteAnim without sprites");
			return;
		}
		
		// start in default animation
		if(defaultAnim != string.Empty)
		{
			PlayAnim(defaultAnim, bLoop);
		}
		else
		{
			PlayAnim(anims[0].name, bLoop);
		}
	}
	
	
	// Update is called once per frame
	void Update () {
		
		frameTimer -= Time.deltaTime;
		if(frameTimer <= 0.0f)
		{
			// Carries the overshoot into the next frame's timer, so frame timing keeps pace with
			// fps.
			frameTimer = fpsTime + frameTimer;
			currFrame ++;
			if(currFrame == anims[currAnim].textures.Length)
			{
				if(!bLoop)
				{
					currAnim = prevAnim;
					bLoop = true;
				}
				currFrame = 0;
			}
			renderer.material.mainTexture = anims[currAnim].textures[currFrame];
		}
		
		if( bFaceCamera )
			transform.LookAt(transform.position + (faceCamera.transform.rotation * Vector3.down), faceCamera.transform.rotation * Vector3.back);
	}
	
	public bool PlayAnim( string name, bool loop_anim)
	{
		for(int i=anims.Length-1; i>=0; i--)
		{
			if(anims[i].name == name)
			{
				// prevAnim is recorded only while the current animation loops. A one-shot started
				// during another one-shot therefore still returns to the last looping animation.
				if(bLoop)
				{
					prevAnim = currAnim;
				}
				currAnim = i;
				currFrame = 0;
				bLoop = loop_anim;
				return true;
			}
		}
		return false;
	}
}
