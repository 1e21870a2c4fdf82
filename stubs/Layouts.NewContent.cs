// Stand-in for the new-content gift popup's prefab "UI/UI - New Content", with its star and
// activity prefabs, the gift button and the gift's animator, whose open clip calls Explode.
using UnityEngine;
using UnityEngine.UI;

static partial class Layouts
{
    static GameObject NewContent()
    {
        var root = Node("UI - New Content");
        root.AddComponent<Canvas>();
        var popup = root.AddComponent<NewContentController>();
        popup.giftAnimator = root.AddComponent<Animator>();
        popup.giftAnimator.events.Add(new AnimationEvent { trigger = "Open", time = 1f, functionName = nameof(NewContentController.Explode) });
        popup.content = Node("Content", root.transform);
        AddButton("Gift", popup.content.transform, popup, nameof(NewContentController.OpenGift));
        popup.starsParent = Node("Stars", popup.content.transform).transform;
        popup.initialStarPosition = Area("StarsStart", popup.content, 0, -200, 400);
        popup.activitiesParent = Node("Activities", popup.content.transform).transform;
        popup.initialActivityPosition = Area("ActivitiesStart", popup.content, 0, -200, 400);
        popup.placeArea = Area("PlaceArea", popup.content, 0, 100, 800);
        popup.starPrefabs = new[] { Thrown<NewContentStar>("Star") };
        popup.activityPrefab = Thrown<NewContentActivity>("NewActivity");
        popup.activityPrefab.lazyLoading = popup.activityPrefab.gameObject.AddComponent<LazyloadingComponent>();
        popup.activityPrefab.lazyIcon = popup.activityPrefab.gameObject.AddComponent<Image>();
        return root;
    }

    static RectTransform Area(string name, GameObject parent, float x, float y, float width)
    {
        var area = Node(name, parent.transform).GetComponent<RectTransform>();
        area.anchoredPosition = new Vector2(x, y);
        area.sizeDelta = new Vector2(width, 200);
        return area;
    }

    static T Thrown<T>(string name) where T : Component
    {
        var go = Node(name);
        var body = go.AddComponent<Rigidbody2D>();
        body.isKinematic = true;
        body.gravityScale = 50;
        return go.AddComponent<T>();
    }
}
