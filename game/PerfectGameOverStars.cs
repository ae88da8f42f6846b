/// <summary>
/// The perfect-stars display of the game over panel.
/// </summary>
public class PerfectGameOverStars : Singleton<PerfectGameOverStars>
{
    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }
}
