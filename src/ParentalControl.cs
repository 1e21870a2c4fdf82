using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A gate for adults: it shows a sum, and the right answer among wrong ones passes it.
/// </summary>
public class ParentalControl : MonoBehaviour
{
    const string RESOURCE_PREFAB = "UI/ParentalControl";

    public Text question;
    public Text[] answers;

    Action<bool, object[]> m_callback;
    object[] m_parameters;
    int m_rightAnswer;

    /// <summary>The callback gets whether the answer was right, and the parameters.</summary>
    public static void Create(Action<bool, object[]> callback, object[] parameters = null)
    {
        ParentalControl gate = Instantiate(ResourcesMgr.instance.LoadFromResources<ParentalControl>(RESOURCE_PREFAB));
        gate.Setup(callback, parameters);
        UIMgr.GetInstance().CurrentPopup = UIPopupName.ParentalControl;
    }

    void Setup(Action<bool, object[]> callback, object[] parameters)
    {
        m_callback = callback;
        m_parameters = parameters;

        int a = UnityEngine.Random.Range(2, 10);
        int b = UnityEngine.Random.Range(2, 10);
        question.text = a + " + " + b;

        // The answers are consecutive numbers, the right one at a random place among them.
        m_rightAnswer = UnityEngine.Random.Range(0, answers.Length);
        for (int i = 0; i < answers.Length; i++)
        {
            answers[i].text = (a + b + i - m_rightAnswer).ToString();
        }
    }

    public void OnAnswer(int index)
    {
        Destroy(gameObject);
        UIMgr.GetInstance().ClosePopup();

        m_callback(index == m_rightAnswer, m_parameters);
    }
}
