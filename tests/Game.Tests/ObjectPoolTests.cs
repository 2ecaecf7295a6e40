/*
 * Checks a pool of two Bullets: Create reuses a free object and passes its arguments to Recycle,
 * returns null once both are taken, hands back the destroyed object, and after Clear has both free
 * again.
 */
using JNetworkLayer;
using Xunit;

namespace Game.Tests
{
	public class ObjectPoolTests
	{
		private class Bullet : JPoolableObject
		{
			public int Damage;

			public override void Recycle(params object[] args)
			{
				base.Recycle(args);
				// args[0] is the first value given to Create, so Create(11) sets Damage to 11.
				Damage = (int)args[0];
			}
		}

		[Fact]
		public void PoolHandsOutFreeObjectsAndNoneWhenExhausted()
		{
			JObjectPool<Bullet> pool = new JObjectPool<Bullet>(2);
			Bullet first = pool.Create(5);
			Bullet second = pool.Create(7);
			Assert.NotSame(first, second);
			Assert.Equal(5, first.Damage);
			Assert.Null(pool.Create(9));

			pool.Destroy(first);
			Bullet again = pool.Create(11);
			Assert.Same(first, again);
			Assert.Equal(11, again.Damage);

			pool.Clear();
			Assert.NotNull(pool.Create(1));
			Assert.NotNull(pool.Create(1));
		}
	}
}
