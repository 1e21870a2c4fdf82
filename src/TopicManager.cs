/// <summary>
/// The topic a category belongs to, with the key of its name in the texts.
/// </summary>
public class TopicManager
{
    public string ID;
    public string KeyTranslate;
}
