/// <summary>
/// A video of the catalogue: it plays in the kids home.
/// </summary>
public class ActivityVideoRaw : ActivityInterface
{
    public override void EnterActivity(bool autoplayed)
    {
        UIMgr.GetInstance().GetController<KidsModeController>().LoadVideo(ContentURL);
        ActivityPlaylistMgr.GetInstance().Enter(this);
    }
}
