using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Teamed hunt: each taking-part slot has a bird that flies around and shoots at the others; the
/// last team with birds left wins.
/// </summary>
public class GameHunt : GameSameScreenMultiplayerTeamed
{
	public Hunt.Bird prefabBird;
	public Hunt.Bullet prefabBullet;
	public float birdSpeed;
	public float bulletSpeed;

	private List<Hunt.Bird> birds = new List<Hunt.Bird>();

	private float[] timestampLastAIShot = new float[MAX_PLAYERS];

	protected override void OnNewRoundScheduled()
	{
		foreach (Hunt.Bird bird in birds)
		{
			Destroy(bird.gameObject);
		}
		birds.Clear();
	}

	private Vector3 GetViewHalfSize()
	{
		float halfHeight = GetComponent<Camera>().orthographicSize;
		return new Vector3(halfHeight * Screen.width / Screen.height, halfHeight, 0f);
	}

	protected override void OnRoundStarted()
	{
		// Birds stand on a grid of three columns that fills the view.
		int numRows = (numParticipatingPlayers + 2) / 3;
		Vector3 viewSize = GetViewHalfSize() * 2f;
		Vector3 viewCorner = transform.position - GetViewHalfSize();
		for (int player = 0; player < MAX_PLAYERS; player++)
		{
			if (typeOfPlayer[player] != PlayerType.DISABLED)
			{
				int idx = birds.Count;
				Vector3 position = new Vector3(viewCorner.x + viewSize.x * (idx % 3 + 0.5f) / 3f, viewCorner.y + viewSize.y * (idx / 3 + 0.5f) / numRows, 0f);
				Hunt.Bird bird = Instantiate(prefabBird.gameObject, position, Quaternion.identity).GetComponent<Hunt.Bird>();
				bird.owner = player;
				bird.GetComponent<SpriteRenderer>().color = PlayersColors.GetColorOfPlayer(player);
				birds.Add(bird);
			}
		}
		foreach (Hunt.Bird bird in birds)
		{
			bird.curVelocity = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f).normalized * birdSpeed;
			timestampLastAIShot[bird.owner] = Time.time;
		}
	}

	protected override void OnRoundEnded()
	{
	}

	protected override void Update()
	{
		base.Update();
		if (IsGameInteractable())
		{
			MoveBirds();
			ShootByAI();
		}
	}

	private void MoveBirds()
	{
		Vector3 viewMin = transform.position - GetViewHalfSize();
		Vector3 viewMax = transform.position + GetViewHalfSize();
		foreach (Hunt.Bird bird in birds)
		{
			Vector3 position = bird.transform.position + bird.curVelocity * Time.deltaTime;
			// Turns back only while heading out, so a bird past the edge is not trapped there.
			if ((position.x < viewMin.x && bird.curVelocity.x < 0) || (position.x > viewMax.x && bird.curVelocity.x > 0))
			{
				bird.curVelocity.x = -bird.curVelocity.x;
			}
			if ((position.y < viewMin.y && bird.curVelocity.y < 0) || (position.y > viewMax.y && bird.curVelocity.y > 0))
			{
				bird.curVelocity.y = -bird.curVelocity.y;
			}
			bird.transform.position = position;
		}
	}

	/// <summary>
	/// An AI bird shoots at a random bird of another team: easy every 3 s, medium 2 s, hard 1 s.
	/// </summary>
	private void ShootByAI()
	{
		foreach (Hunt.Bird bird in birds.ToArray())
		{
			if (!IsPlayerAI(bird.owner))
			{
				continue;
			}
			float secsBtwShots = PlayerType.AI_EASY == typeOfPlayer[bird.owner] ? 3f : (PlayerType.AI_MEDIUM == typeOfPlayer[bird.owner] ? 2f : 1f);
			if (Time.time - timestampLastAIShot[bird.owner] >= secsBtwShots)
			{
				timestampLastAIShot[bird.owner] = Time.time;
				List<Hunt.Bird> enemies = birds.FindAll(other => teamOfPlayer[other.owner] != teamOfPlayer[bird.owner]);
				if (enemies.Count > 0)
				{
					Shoot(bird, enemies[Random.Range(0, enemies.Count)].transform.position);
				}
			}
		}
	}

	/// <summary>
	/// The human's bird nearest to the tap shoots toward it.
	/// </summary>
	protected override void HandleOnTapEvent(Vector3 tapPos)
	{
		Vector3 target = GetComponent<Camera>().ScreenToWorldPoint(tapPos);
		target.z = 0f;
		Hunt.Bird shooter = null;
		foreach (Hunt.Bird bird in birds)
		{
			if (PlayerType.HUMAN == typeOfPlayer[bird.owner] && (shooter == null || Vector3.Distance(bird.transform.position, target) < Vector3.Distance(shooter.transform.position, target)))
			{
				shooter = bird;
			}
		}
		if (shooter != null)
		{
			Shoot(shooter, target);
		}
	}

	private void Shoot(Hunt.Bird shooter, Vector3 target)
	{
		Vector3 direction = (target - shooter.transform.position).normalized;
		// Starts just outside the shooter, so the bullet does not hit its own bird.
		float distance = (shooter.GetComponent<SpriteRenderer>().bounds.size.magnitude + prefabBullet.GetComponent<SpriteRenderer>().bounds.size.magnitude) * 0.5f;
		GameObject bullet = Instantiate(prefabBullet.gameObject, shooter.transform.position + direction * distance, Quaternion.identity);
		bullet.GetComponent<Rigidbody2D>().velocity = direction * bulletSpeed;
		bullet.GetComponent<Hunt.Bullet>().BindToGame(this);
	}

	public void OnBulletEnteredCollisionWith(Hunt.Bullet bullet, Collider2D collider)
	{
		Destroy(bullet.gameObject);
		Hunt.Bird bird = collider.GetComponent<Hunt.Bird>();
		if (bird != null && birds.Remove(bird))
		{
			Destroy(bird.gameObject);
			if (birds.TrueForAll(other => teamOfPlayer[other.owner] == teamOfPlayer[birds[0].owner]))
			{
				EndRound();
			}
		}
	}

	protected override int GetWinningTeam()
	{
		return birds.Count > 0 ? teamOfPlayer[birds[0].owner] : -1;
	}
}
