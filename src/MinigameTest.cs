/*
 * Runs a four-word listening test. It picks four words from an activity, asks for them one at a
 * time in a shuffled order with a spoken instruction, and records answers for each word.
 * Subclasses build the playfield in SetupMinigame and report answers through Correct and
 * Incorrect. This class sequences the intro, rounds and finish with DOTween timers that count an
 * audio length down to zero and act in OnComplete. Update pushes the interactable flag to the
 * canvas group each frame, and an idle timer replays the instruction after three seconds without
 * an answer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

using Belsadex.Bravetor.Model;
using Belsadex.Bravetor.Analytics;
using Belsadex.Bravetor.Core.Audio;

public abstract class MinigameTest : MonoBehaviour
{
    /// <summary>
    /// Seconds of counted idle time before the instruction is spoken again.
    /// </summary>
    private const float AFK_TIMEOUT = 3f;
    /// <summary>
    /// Pause in seconds after the finish voice ends and before the fade-out starts.
    /// </summary>
    private const float FINISH_TIMEOUT = 2f;

    public CanvasGroup mainCanvasGroup;

    /// <summary>
    /// The four words of this test in pick order; subclasses bind them to their playfield by index.
    /// </summary>
    protected List<Element> elements;

    /// <summary>
    /// Objective of the round in progress; the instruction audio and answer checks read its
    /// element.
    /// </summary>
    protected Objective currentObjective;

    /// <summary>
    /// Set by the tweens here and by subclasses; it reaches the canvas group only through
    /// SetInteraction in Update.
    /// </summary>
    public bool interactable = false;

    /// <summary>
    /// Holds the same four elements as elements, reshuffled, so the order words are asked in
    /// differs from their playfield order; m_round indexes it.
    /// </summary>
    private List<Objective> m_objectives = new List<Objective>();

    private int m_level;
    private string m_voicesPath;

    private float m_afkTimePassed = 0;
    /// <summary>
    /// True only while waiting for an answer after an instruction, or after the incorrect voice has
    /// ended.
    /// </summary>
    private bool m_countAFKtime;

    /// <summary>
    /// Rounds started so far, which is also the index of the next objective.
    /// </summary>
    private int m_round;

    [System.Serializable]
    public class Element
    {
        public AudioSetup wordAudio;
        public Word word;
    }

    [System.Serializable]
    public class Objective
    {
        public Element element;
        /// <summary>
        /// Set to 1 on a correct answer rather than incremented, so it stays 0 or 1 for a word.
        /// </summary>
        public int corrects;
        /// <summary>
        /// Counts every answer given for this word, correct or not.
        /// </summary>
        public int attempts;

        public Objective(Element element)
        {
            this.element = element;
        }
    }

    #region [MONOBEHAVIOUR]

    void Awake()
    {
        m_voicesPath = "MinigameTest/";
    }

    void Start()
    {
        SendEnterEvent();
    }

    /// <summary>
    /// The idle check runs right after counting, so the instruction replays in the same frame the
    /// timeout is reached.
    /// </summary>
    public virtual void Update()
    {
        CountAFKTime();
        CheckAFKTime();

        SetInteraction();
    }

    #endregion

    #region [EVENTS]

    /// <summary>
    /// Reads from the app's last activity, so that activity must be set before Init runs.
    /// </summary>
    private void SetEventsParameters()
    {
        var lastActivity = AppController.GetInstance().GetLastActivity();

        Events.SetContextParam(Events.Context.MinigameTest, Events.Parameter.Activity, lastActivity.ID);
        Events.SetContextParam(Events.Context.MinigameTest, Events.Parameter.Type, lastActivity.Type);
        Events.SetContextParam(Events.Context.MinigameTest, Events.Parameter.Category, lastActivity._categoryManager.Name);
        Events.SetContextParam(Events.Context.MinigameTest, Events.Parameter.Topic, lastActivity.GetTopicMgr().ID);
        Events.SetContextParam(Events.Context.MinigameTest, Events.Parameter.Partner, lastActivity.Partner);
    }

    private void SendEnterEvent()
    {
        Events.MinigameTestEV.SendTestEnter();
    }

    private void SendExitEvent()
    {
        // Parameters
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        // These are floats so the overall rate below divides without integer truncation.
        float corrects = 0, attempts = 0; // overall

        Hashtable hashObjectives = new Hashtable();

        for (int i = 0; i < m_objectives.Count; i++)
        {
            var objective = m_objectives[i];
            // Rate
            float rate = 0f;

            if (objective.attempts > 0)
            {
                // Example: one correct after three attempts gives 0.333; a word never answered
                // keeps a rate of 0.
                rate = (float)objective.corrects / objective.attempts;
            }
            // Overall
            corrects += objective.corrects;
            attempts += objective.attempts;
            // Config event parameter
            string paramNumber = Events.Parameter.Successes_VS_Attempts.ToString().ToLower() + ".objective" + (i + 1);
            parameters.Add(paramNumber, rate);

            string paramName = Events.Parameter.Successes_VS_Attempts.ToString().ToLower() + "." + objective.element.word.name.ToLower();
            // Word names must be unique within the round, since a repeat makes this Add and the
            // hashtable Add below throw.
            parameters.Add(paramName, rate);
            // Hash
            hashObjectives.Add(objective.element.word.name.ToLower(), new string[] { objective.corrects.ToString(), (objective.attempts - objective.corrects).ToString() });
        }

        // Overall
        float overall = 0f;

        if (attempts > 0)
        {
            // Pools all words, so a word with more attempts weighs more than it would in a mean of
            // the per-word rates.
            overall = corrects / attempts;
        }

        string paramOverall = Events.Parameter.Successes_VS_Attempts.ToString().ToLower() + ".overall";
        parameters.Add(paramOverall, overall);

        // Objective hashtable
        parameters.Add(Events.Parameter.Objectives.ToString().ToLower(), hashObjectives);

        Events.MinigameTestEV.SendTestExit(parameters);
    }

    #endregion

    #region [AFK BEHAVIOUR]

    private void CountAFKTime()
    {
        if (m_countAFKtime) m_afkTimePassed += Time.deltaTime;
    }

    private void RestartAFKTime()
    {
        m_afkTimePassed = 0;
        m_countAFKtime = true;
    }

    private void CheckAFKTime()
    {
        // Once reached, counting stops until the instruction finishes and its tween calls
        // RestartAFKTime.
        if (m_afkTimePassed >= AFK_TIMEOUT)
        {
            m_afkTimePassed = 0;
            m_countAFKtime = false;
            PlayInstruction();
        }
    }

    #endregion

    private void SetInteraction()
    {
        mainCanvasGroup.interactable = interactable;
    }

    #region [MINIGAME BEHAVIOUR]

    /// <summary>
    /// Sets the analytics context first, then words and objectives, then the subclass playfield
    /// (which needs elements), and last the spoken intro.
    /// </summary>
    public void Init(int level, ActivityInterface activity)
    {
        // Use default loaded and inloaded audios
        AudioEngine.instance.defaultFromBundle = false;
        SetEventsParameters();

        // Minigame
        Setup(level, activity);
        SetupMinigame();

        // Start with test system
        StartTest();
    }

    public void Setup(int level, ActivityInterface activity)
    {
        // Input stays off until the first instruction has finished.
        interactable = false;

        // Level
        m_level = level;

        // Setup elements
        activity.words.Shuffle();
        elements = new List<Element>();

        // Setup objectives
        m_objectives = new List<Objective>();
        // The activity needs at least four words.
        for (int i = 0; i < 4; i++)
        {
            Element element = new Element();
            element.word = activity.words[i];
            elements.Add(element);

            Objective objective = new Objective(element);
            m_objectives.Add(objective);
        }

        // Shuffle round objectives
        m_objectives.Shuffle();
    }

    public abstract void SetupMinigame();

    private void PlayInstruction()
    {
        // Stopping voices first keeps an idle replay from overlapping a voice that is still
        // playing.
        AudioEngine.StopAllVoices();

        AudioSequence seq = null;
        // Levels 1–2 and any value outside 1–6 get the easy prompt, 3–4 the medium one, and 5–6
        // the hard one.
        switch (m_level)
        {
            default:
                seq = EasyInstruction();
                break;
            case 1:
            case 2:
                seq = EasyInstruction();
                break;
            case 3:
            case 4:
                seq = MediumInstruction();
                break;
            case 5:
            case 6:
                seq = HardInstruction();
                break;
        }

        seq.Play();

        float seconds = seq.GetLength();

        // After the prompt ends, input opens and the idle timer starts; the "AFK" id lets Correct
        // cancel this tween if the answer comes first.
        DOTween.To(() => seconds, x => seconds = x, 0, seconds).OnComplete(() =>
        {
            interactable = true;
            RestartAFKTime();
        }).SetId("AFK");
    }

    private AudioSequence EasyInstruction()
    {
        AudioSequence seq = new AudioSequence("Instruction", AudioCategory.voice);

        AudioSetup voice = new AudioSetup(m_voicesPath + "Easy/1", "Instruction");
        AudioSetup ting = new AudioSetup("General/Ting", "Instruction", ".wav", AudioCategory.sound);
        // The word clip comes from the subclass, which must fill wordAudio before this round's
        // instruction plays.
        AudioSetup word = currentObjective.element.wordAudio.SetID("Instruction");

        seq.Add(voice, 0); seq.Add(ting, 0); seq.Add(word, 0);

        return seq;
    }

    private AudioSequence MediumInstruction()
    {
        AudioSequence seq = new AudioSequence("Instruction", AudioCategory.voice);

        AudioSetup voice = new AudioSetup(m_voicesPath + "Medium/1", "Instruction");
        AudioSetup ting = new AudioSetup("General/Ting", "Instruction", ".wav", AudioCategory.sound);
        AudioSetup word = currentObjective.element.wordAudio.SetID("Instruction");

        seq.Add(voice, 0); seq.Add(ting, 0); seq.Add(word, 0);

        return seq;
    }

    private AudioSequence HardInstruction()
    {
        AudioSequence seq = new AudioSequence("Instruction", AudioCategory.voice);

        AudioSetup voice1 = new AudioSetup(m_voicesPath + "Hard/1", "Instruction");
        AudioSetup ting = new AudioSetup("General/Ting", "Instruction", ".wav", AudioCategory.sound);
        AudioSetup word = currentObjective.element.wordAudio.SetID("Instruction");
        AudioSetup voice2 = new AudioSetup(m_voicesPath + "Hard/2", "Instruction");

        seq.Add(voice1, 0); seq.Add(ting, 0); seq.Add(word, 0); seq.Add(voice2, 0);

        return seq;
    }

    private void StartTest()
    {
        PlayIntro();
    }

    private void PlayIntro()
    {
        AudioSetup voice = AudioEngine.Voice(m_voicesPath + "Intro/Intro", "Intro");
        voice.Play(false);

        float seconds = voice.GetLength();

        // Rounds begin only once the intro voice has finished.
        DOTween.To(() => seconds, x => seconds = x, 0, seconds)
            .OnComplete(() => StartRound());
    }

    public virtual void StartRound()
    {
        // Plays one round per element, then the finish sequence.
        if (m_round < elements.Count)
        {
            SelectNextElement();
            PlayInstruction();
        }
        else
        {
            Finish();
        }
    }

    public virtual void Correct(bool startRound)
    {
        interactable = false;
        m_countAFKtime = false;

        // Killing these tweens stops an earlier wrong answer or instruction from restarting the
        // idle timer or reopening input after this answer.
        DOTween.Kill("Incorrect");
        DOTween.Kill("AFK");
        AudioEngine.StopAllVoices();

        AudioSetup voice = AudioEngine.Voice(m_voicesPath + "Correct/Correct", "Correct");
        voice.Play(false);

        float seconds = voice.GetLength();

        DOTween.To(() => seconds, x => seconds = x, 0, seconds)
            .OnComplete(() =>
            {
                // Subclasses that animate the answer pass false and call StartRound themselves.
                if (startRound) StartRound();
            });

        // Stats
        currentObjective.corrects = 1;
        currentObjective.attempts++;
    }

    public virtual void Incorrect()
    {
        // Input stays open on a wrong answer; only the idle timer pauses until the incorrect voice
        // ends.
        m_countAFKtime = false;

        AudioEngine.StopVoice("Instruction");

        AudioSetup voice = AudioEngine.Voice(m_voicesPath + "Incorrect/Incorrect", "Incorrect");
        voice.Play(false);

        float seconds = voice.GetLength();

        DOTween.To(() => seconds, x => seconds = x, 0, seconds)
            .OnComplete(() => RestartAFKTime()).SetId("Incorrect");
        
        // Stats
        currentObjective.attempts++;
    }

    public virtual void Finish()
    {
        AudioSetup voice = AudioEngine.Voice(m_voicesPath + "Finish/Finish", "Finish");
        voice.Play(false);

        AudioEngine.Sound("MinigameTest/Congratulations").Play(false);

        float secondsVoice = voice.GetLength();
        float secondsTimeout = FINISH_TIMEOUT;

        // Chains the finish voice length, then FINISH_TIMEOUT seconds, then a 0.3-second fade of
        // the whole canvas, then Close.
        DOTween.To(() => secondsVoice, x => secondsVoice = x, 0, secondsVoice)
            .OnComplete(() =>
            {
                DOTween.To(() => secondsTimeout, x => secondsTimeout = x, 0, FINISH_TIMEOUT)
                .OnComplete(() => DOTween.To(() => mainCanvasGroup.alpha, x => mainCanvasGroup.alpha = x, 0, .3f).OnComplete(() => Close()));
            });
    }

    public virtual void Close()
    {
        AudioEngine.StopAll();
        SendExitEvent();
        MinigameTestMgr.GetInstance().Close();
    }

    private void SelectNextElement()
    {
        // Reads before incrementing, so round one uses m_objectives[0].
        currentObjective = m_objectives[m_round];
        m_round++;
    }

    #endregion
}
