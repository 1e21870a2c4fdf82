/// <summary>
/// The category an activity belongs to.
/// </summary>
public class CategoryManager
{
    public string Name;
    public TopicManager _topicManager;
}
