/*
 * Builds a small GameObject hierarchy to check CDummyMapping's dummy lookup by EDummyType. A dummy
 * is found two levels down, and types with no match return the model itself.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class DummyMappingTests
	{
		[Fact]
		public void ModelDummiesAreFoundDeepInTheSkeletonAndMissingOnesFallBackToTheRoot()
		{
			GameObject model = new GameObject("Hero_1001");
			GameObject hips = new GameObject("Bip001");
			hips.transform.SetParent(model.transform, false);
			GameObject spine = new GameObject("spine1");
			spine.transform.SetParent(hips.transform, false);
			try
			{
				CDummyMapping mapping = model.AddComponent<CDummyMapping>();
				// spine1 sits under Bip001, two levels below the model.
				Assert.Same(spine, mapping.GetDummy(EDummyType.Pelvis));
				Assert.Same(model, mapping.GetDummy(EDummyType.Root));
				Assert.Same(model, mapping.GetDummy(EDummyType.HealthBar));
			}
			finally
			{
				// This runs in finally, so a failed assertion still removes the model and its
				// children.
				Object.DestroyImmediate(model);
			}
		}
	}
}
