/// <summary>
/// Implementers answer Touched with a bool for a given right flag, and also provide SendBack.
/// </summary>
public interface IInteractableObject
{
    bool Touched(bool right);
    void SendBack();
}
