/// <summary>
/// How a particle went back to its pool: recorded with each UnSpawnParticles replay command,
/// and switched on by the replay viewer and the multiplayer client to unspawn it the same way.
/// </summary>
public enum ParticleUnspawnArgument : byte
{
	ReturnFromTarget = 1,
	ReturnFromTargetImmediate = 2,
	ReturnFromCounter = 3,
	ReturnToPool = 4,
}
