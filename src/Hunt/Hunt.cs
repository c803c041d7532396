/*
 * Bird holds an owner index and a velocity; Bullet passes each 2D collision to its GameHunt.
 */
using UnityEngine;

namespace Hunt
{
	[RequireComponent(typeof(SpriteRenderer))]
	[RequireComponent(typeof(Collider2D))]
	public class Bird : CheckedMonoBehaviour
	{
		[CanBeZero]
		public int owner;

		public Vector3 curVelocity;
	}

	public class Bullet : CheckedMonoBehaviour
	{
		private GameHunt game;

		/// <summary>
		/// This must be called before any collision.
		/// </summary>
		public void BindToGame(GameHunt game)
		{
			this.game = game;
		}

		public void OnCollisionEnter2D(Collision2D collison)
		{
			game.OnBulletEnteredCollisionWith(this, collison.collider);
		}
	}
}
