using UnityEngine;

namespace TALNETRO
{
	public class AnimatedImageUI : AnimatedUIBase
	{
		public delegate void OnDonePlaying();
		//call back after it is done playing
		public event OnDonePlaying onDonePlaying;
		//slides in the animation frames
		public Sprite[] sprites;
		//who is stationed at which index on the array
		private int _index;
		//says how many frames have been placed in the array
		private int _frameCount;
		/// <summary>
		/// Seconds per frame, set in ResetData as 1 / FramePerSec; at 60 that is about 0.0167.
		/// </summary>
		private float _updateTime;
		//will tell at what rate will every index needs to move		
		public int FramePerSec = 60;
		//Override update data, so we can change the sprite
		protected override void UpdateData()
		{
			_frameCount++;
			_deltaTime += Time.deltaTime;
			if (_deltaTime > _updateTime)
			{
				_frameCount = 0;
				// Subtracting rather than zeroing keeps leftover time so the frame rate does not
				// drift.
				_deltaTime -= _updateTime;

				if (IsBackward)
				{
					_index--;
					if (IsLoop)
					{
						if (_index < 0)
						{
							// After a full loop the base Update holds the animation for StopFor
							// seconds before going on.
							if (StopFor >= 0)
							{
								_pause = true;
								_deltaTime = 0f;
							}
							//just start the image over again
							_index = sprites.Length - 1;
						}
					}
					else
					{
						if (_index < 0)
						{
							// if we choose not to loop the frames, we need to set a boolean to say it has stop updating
							_index = 0;
							// A non-looping run stops on the edge frame and raises onDonePlaying
							// once.
							_isStopPlaying = true;
							//let's call a method in the callback function
							if (onDonePlaying != null)
							{
								onDonePlaying();
							}
						}
					}

				}
				else
				{
					_index++;
					if (IsLoop)
					{
						if (_index >= sprites.Length)
						{
							//It has to re-index again so it can stop animating
							//We need to check if there's a delay, so we need to setup
							if (StopFor >= 0)
							{
								_pause = true;
								_deltaTime = 0f;
							}
							//just start the image over again
							_index = 0;
						}
					}
					else
					{
						// if we choose not to loop the frames, we need to set a boolean to say it has stop updating
						if (_index >= sprites.Length)
						{
							_index = sprites.Length - 1;
							_isStopPlaying = true;
							//let's call a method in the callback function
							if (onDonePlaying != null)
							{
								onDonePlaying();
							}
						}
					}

				}
				// sprites must not be empty or this index fails.
				_image.sprite = sprites[_index];
			}
		}

		//reset the properties
		protected override void ResetData()
		{
			if (IsBackward)
			{
				_index = sprites.Length - 1;
			}
			else
			{
				_index = 0;
			}

			_frameCount = 0;
			// FramePerSec must not be zero.
			_updateTime = 1f / FramePerSec;
			_image.sprite = sprites[_index];

			//Call in parent class
			base.ResetData();
		}

		protected override void UpdateDataAfterPause()
		{
		}

		#region public methods
		/// <summary>
		/// Ignores indexes past the end; a negative index is not checked.
		/// </summary>
		public void SetSpriteFrame(int index)
		{
			if (index < sprites.Length)
			{
				_index = index;
				_image.sprite = sprites[_index];
			}
		}
		#endregion

		/// <summary>
		/// Hides the base Start, so this class repeats its setup here.
		/// </summary>
		void Start()
		{
			ResetData();

			_isStopPlaying = !AutoPlaying;

		}

	}
}
