/*
 * Shows one list entry's image and optional label, sizing the image and any LayoutElement to the
 * sprite, and can cycle the image through several sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollListItem : MonoBehaviour {

	public GameObject nameObj;
	public GameObject infobuttonObj;
	public GameObject imageObj; 
	
	[HideInInspector]
	public string name; 
	[HideInInspector]
	public Sprite sprite;
	[HideInInspector]
	public Sprite[] rotatingSprites;
	[HideInInspector]
	public bool rotate;
		
	Image _image;

	float _timer;
	int _frame;
	float _rotateInterval = 0.5f; //seconds

	void Update()
	{
		if (rotate)
		{
			// Unscaled time keeps the frames cycling at real-time speed when the game is slowed or
			// paused.
			_timer += Time.unscaledDeltaTime;

			// Every half second of real time, the next sprite is shown at its own size, wrapping
			// to the first after the last.
			if (_timer >= _rotateInterval)
			{
				_timer = 0;

				_image.rectTransform.sizeDelta = new Vector2(rotatingSprites[_frame].rect.width,
					rotatingSprites[_frame].rect.height);
				_image.sprite=rotatingSprites[_frame];

				_frame++;
				
				if (_frame >=rotatingSprites.Length)
					_frame = 0;
			}

		}

	}
	public void InitWithItem(ScrollListItem item)
	{
		
	}

	/// <summary>
	/// Init runs before rotate is set because it fetches the Image component that Update writes to.
	/// </summary>
	public void InitWithRotationArray(string name, Sprite[] sprites)
	{
		rotatingSprites = sprites;
		this.name = name;
	    Init(name, sprites[0]);
		rotate = true;
	}

	/// <summary>
	/// Like Init, but leaves the label text and the info button untouched.
	/// </summary>
	public void SetContent(string name, Sprite sprite)
	{
		if (sprite == null)
		{
			Debug.LogError("sprite null");
			Debug.Break();
		}
		this.sprite = sprite;
		this.name = name;
		_image = imageObj.GetComponent<Image> ();
		_image.rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
		_image.sprite = sprite;

		// Lets a parent layout group give the item the sprite's size.
		LayoutElement le = this.GetComponent<LayoutElement> ();
		if (le != null)
		{
			le.preferredWidth = sprite.rect.width;
			le.preferredHeight = sprite.rect.height;
		}
	}


	public void Init(string name, Sprite sprite)
	{
		this.sprite = sprite;
		this.name = name;
		nameObj.GetComponent<Text>().text = name;
		_image = imageObj.GetComponent<Image>();
		_image.rectTransform.sizeDelta = new Vector2(sprite.rect.width,sprite.rect.height);
		_image.sprite = sprite;

		infobuttonObj.SetActive(false);
		LayoutElement le = this.GetComponent<LayoutElement> ();
		if (le != null)
		{
			le.preferredWidth = sprite.rect.width;
			le.preferredHeight = sprite.rect.height;
		}
	}
}
