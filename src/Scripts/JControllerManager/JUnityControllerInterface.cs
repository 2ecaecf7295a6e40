/// <summary>
/// Binds a controller to its entity through a getter and a setter.
/// </summary>
public interface JUnityControllerInterface
{
    CEntity GetEntity();
    void SetEntity(CEntity value);
}
