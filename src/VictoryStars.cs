/*
 * Plays a star particle effect when BaseScene.PlayerScored reports a win, with blue material for
 * player 1 and red for any other player. The subscription follows the component's enabled state,
 * so disabled stars ignore scores.
 */
using UnityEngine;

public class VictoryStars : MonoBehaviour
{
    public Material blueStarMat;
    public Material redStarMat;

	ParticleSystem _particleSystem;
	public Renderer _renderer;


	void Awake ()
	{
		_particleSystem = GetComponent<ParticleSystem> ();
		_renderer = _particleSystem.GetComponent<Renderer> ();
	}

	void OnEnable ()
	{
		BaseScene.PlayerScored += Play;
	}

	void OnDisable ()
	{
		BaseScene.PlayerScored -= Play;
	}

	/// <summary>
	/// Scores that aren't wins are ignored. The material is swapped before Play so the burst uses
	/// the winner's color.
	/// </summary>
	void Play (int player, int score, bool playerWon)
	{
        if (playerWon)
        {
            if (player == 1)
            {
                _renderer.material = blueStarMat;
            }
            else
            {
                _renderer.material = redStarMat;
            }

            _particleSystem.Play();
        }
	}
}
