/*
 * A picture-puzzle form of the test. Each of the four words fills one piece with an image and word
 * audio loaded from URLs. A click on a piece compares its word with the current objective, and a
 * correct piece spins, shrinks and fades before the next round starts. A character animation plays
 * on finish and fades with the canvas.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

using Belsadex.Bravetor.Core.Audio;

public class PuzzleTest : MinigameTest
{
    [System.Serializable]
    public struct Piece
    {
        [ReadOnly]
        public string word;
        public Image image;
        public CanvasGroup canvasGroup;
        public Button button;
    }

    public Piece[] pieces;

    public GameObject correctParticles;

    public FTRuntime.SwfClipController animationController;


    /// <summary>
    /// The struct is a copy, but its canvas group is a reference, so tweens on it move the real
    /// piece.
    /// </summary>
    private Piece m_correctPiece;

    public override void SetupMinigame()
    {
        for (int i = 0; i < elements.Count; i++)
        {
            // Each closure needs its own index, because the for variable is shared by all
            // iterations.
            int idx = i;

            var word = elements[idx].word;

            pieces[idx].word = word.name;

            // Captures the word, so the click reports the name this piece was given, which
            // CheckPiece then matches.
            pieces[idx].button.onClick.AddListener(() => ON_CLICK_PIECE(word.name));
            ResourcesMgr.instance.LoadFromURL(word.imageURL, DownloaderMgr.TypeResource.IMAGE, obj =>
             {
                 pieces[idx].image.sprite = obj.GetSprite();
             });

            ResourcesMgr.instance.LoadFromURL(word.audioURL, DownloaderMgr.TypeResource.SOUND, obj =>
            {
                AudioClip audioClip = obj.GetAudioClip();
                AudioSetup audioSetup = new AudioSetup(string.Empty, "Word");
                audioSetup.SetClip(audioClip);
                // Arrives asynchronously; the instruction reads this clip, so it must have loaded
                // before this word's round.
                elements[idx].wordAudio = audioSetup;
            });
        }
    }

    public override void Correct(bool startRound)
    {
        // Passes false so the round starts only after this piece's fade (0.8 s delay plus 1 s),
        // not after the praise voice.
        base.Correct(startRound);

        GameObject particles = Instantiate(correctParticles);
        particles.transform.position = m_correctPiece.canvasGroup.transform.position;

        m_correctPiece.canvasGroup.transform.DOScale(new Vector3(0, 0, 1), 1f);
        m_correctPiece.canvasGroup.transform.DORotate(new Vector3(0, 0, 720f), 1f, RotateMode.WorldAxisAdd);

        DOTween.To(() => m_correctPiece.canvasGroup.alpha, x => m_correctPiece.canvasGroup.alpha = x, 0, 1f).SetDelay(.8f).OnComplete(() =>
        {
            // Stops the faded piece from catching clicks.
            m_correctPiece.canvasGroup.blocksRaycasts = false;
            StartRound();
        });
    }

    public override void Finish()
    {
        base.Finish();
        animationController.Play("HAPPY");
    }

    void CheckPiece(string word)
    {
        // Clicks while input is closed count neither as answers nor as attempts.
        if (interactable)
        {
            if (word == currentObjective.element.word.name)
            {
                m_correctPiece = GetPiece(word);
                Correct(false);
            }
            else Incorrect();
        }
    }

    Piece GetPiece(string word)
    {
        Piece p = new Piece();
        for (int i = 0; i < pieces.Length; i++)
        {
            // Keeps the last match; with no match it returns a default Piece whose references are
            // null.
            if (pieces[i].word == word) p = pieces[i];
        }
        return p;
    }

    public void ON_CLICK_PIECE(string word)
    {
        CheckPiece(word);
    }

    public override void Update()
    {
        base.Update();

        var tint = animationController.clip.tint;
        // Copies the canvas fade into the animation tint so the character fades out with the rest
        // in Finish.
        tint.a = mainCanvasGroup.alpha;
        animationController.clip.tint = tint;
    }
}
