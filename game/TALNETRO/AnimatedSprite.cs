using UnityEngine;

namespace TALNETRO
{
	[RequireComponent(typeof(SpriteRenderer))]
	public class AnimatedSprite : MonoBehaviour
	{
		//slides in the animation frames
		public Sprite[] sprites;

		//allows us to change the sprite
		private SpriteRenderer _sprite;

		//who is stationed at which index on the array
		private int _index;

		//says how many frames have been placed in the array
		private int _frameCount;

		//will tell at what rate will every index needs to move		
		public int framePerSec = 60;

		//has the start method been called
		private bool _isStart;

		//Use this on the sprite to see if we need to stop it from animating
		public bool isLoop = true;

		//sets the private variable to stop animating the frames
		private bool _stopUpdate = true;

		//track change of time
		private float _deltaTime;


		void OnEnable()
		{
			if (_sprite == null)
			{
				_sprite = GetComponent<SpriteRenderer>();
			}
		}

		void Awake()
		{
			if (_sprite == null)
			{
				_sprite = GetComponent<SpriteRenderer>();
			}
		}

		void Start()
		{
			_index = 0;
			_frameCount = 0;
			_deltaTime = 0f;
			_isStart = true;
			_stopUpdate = false;
		}

		/// <summary>
		/// Moves one frame per 1 / framePerSec seconds, keeping leftover time; non-looping runs
		/// hold the last frame and stop.
		/// </summary>
		void Update()
		{
			if (!_stopUpdate)
			{
				if (_sprite != null && _isStart)
				{
					//keep track of the amount of frames
					_frameCount++;
					_deltaTime += Time.deltaTime;
					float secondsPerFrame = 1f / framePerSec;
					if (_deltaTime > secondsPerFrame)
					{
						_frameCount = 0;
						_deltaTime -= secondsPerFrame;
						_index++;
						if (isLoop)
						{
							if (_index >= sprites.Length)
							{
								//It has to re-index again so it can stop animating
								_index = 0;
							}
						}
						else
						{
							// if we choose not to loop the frames, we need to set a boolean to say it has stop updating
							if (_index >= sprites.Length)
							{
								_index = sprites.Length - 1;
								_stopUpdate = true;
							}
						}
						//setup the sprite w/ out _index number
						_sprite.sprite = sprites[_index];
					}
				}
			}

		}
	}
}
