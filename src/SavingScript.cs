/// <summary>
/// Contract for components that save, load and reset their own stored data.
/// </summary>
public interface SavingScript
{
    void SaveMethod();
    void LoadMethod();
    void ResetSave();
}
