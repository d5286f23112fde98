/*
 * Runs a round from the how-to-play panel through a timed countdown and play to game over, with
 * Reset leading back to the panel. In play it holds at most one arrow, drawn from ArrowPool, and
 * fires it on a click once loaded. The round ends when errors, raised by Arrow on each miss,
 * reaches arrows. Targets read the stay-time range from this instance on every rise, and a
 * repeating invoke narrows it every ten seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

public enum GameState { HOW_TO_PLAY, COUNTDOWN, PLAY, GAME_OVER }

public class GameManager : MonoBehaviour
{
    public static GameManager instance;
    public GameState currentState;

    // Puntaje
    public int points;
    public int errors;

    // Objetivos donde apuntar
    public Target[] targets;
    public float minTargetStayTime = 5.0f;
    public float maxTargetStayTime = 10.0f;
    public float minLimit = 1.0f;

    public Text arrowCounter;
    public Text targetCounter;

    // Sonidos
    public AudioClip buttonSound;
    public AudioClip gameOverSound;
    public AudioClip newRecordSound;

    // Cuenta regresiva
    public GameObject howToPlay;
    public Text counter;
    public GameObject gameCanvas;

    // Canvas GameOver
    public GameObject gameOverUICanvas;
    public GameObject gameOver3DCanvasRecord;
    public GameObject gameOver3DCanvasNormal;
    
    // Vidas
    public int arrows = 10;

    // Flechas
    private float minOriginalStayTime;
    /// <summary>
    /// Inspector stay times saved in Start so Reset can undo the difficulty increases.
    /// </summary>
    private float maxOriginalStayTime;
    /// <summary>
    /// The arrow loading or in hand; cleared on firing so the next one is drawn on a later frame.
    /// </summary>
    private Arrow currentArrow;

    bool pauseFire;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        minOriginalStayTime = minTargetStayTime;
        maxOriginalStayTime = maxTargetStayTime;
        howToPlay.SetActive(true);
    }

    void Update()
    {
        switch(currentState)
        {
            case GameState.HOW_TO_PLAY:
               break;

            case GameState.COUNTDOWN:
                break;

            case GameState.PLAY:
            // While paused the held arrow is hidden and nothing else runs, including the game-over
            // check. An arrow still loading is hidden only once loaded, as turning it off would stop
            // its loading.
            if(pauseFire)
            {
                if(currentArrow && currentArrow.currentState == ArrowState.IDLE)
                    currentArrow.transform.parent.gameObject.SetActive(!pauseFire);
                return;
            }
            if(errors >= arrows)
            {

                // Targets finish any turn and then sleep; arrows are cleared two seconds later by
                // CleanArrows.
                for(int i = 0; i < targets.Length; i++)
                {
                    targets[i].Stop();
                }
                StartCoroutine("CleanArrows");
                CancelInvoke("IncremenDifficulty");
                gameCanvas.SetActive(false);
                gameOverUICanvas.SetActive(true);
                
                
                // Validar si es el puntaje mas alto
                if(Keyboard.instance.CheckIfNewRecord(points))
                {
                    AudioManager.instance.PlaySound(newRecordSound);
                    
                    Analytics.CustomEvent("gameOverHighscore", new Dictionary<string, object>
                    {
                        { "points", points }
                    });
                    
                    
                    gameOver3DCanvasRecord.SetActive(true);
                }
                else
                {
                    AudioManager.instance.PlaySound(gameOverSound);
                    
                    Analytics.CustomEvent("gameOver", new Dictionary<string, object>
                    {
                        { "points", points }
                    });

                    gameOver3DCanvasNormal.SetActive(true);
                }
                currentState = GameState.GAME_OVER;
            }

            // Regular flechas
            if(!currentArrow)
            {
                if(ArrowPool.instance.ArrowIsAvailable())
                {
                    currentArrow = ArrowPool.instance.GetArrowFromPool();
                    currentArrow.ReadyToFire();
                }
            }
            else
            {
                // Clicks during the arrow's spawn delay are dropped.
                if(Input.GetMouseButtonDown(0) && currentArrow.currentState == ArrowState.IDLE)
                {
                    currentArrow.Fire();
                    currentArrow = null;
                }
            }
            break;

            case GameState.GAME_OVER:
                break;

            default:
                break;
        }
    }

    IEnumerator CleanArrows()
    {
        yield return new WaitForSeconds(2.0f);
        // The held arrow was never fired, so it is not in the blocked list and is put to sleep
        // here; Restart then shrinks the missed ones back into the pool.
        if(currentArrow)
            currentArrow.GoToSleep();
        ArrowPool.instance.Restart();
    }

    /// <summary>
    /// Shows its steps one second apart, then hands out the first arrow, starts the targets and the
    /// difficulty timer, and only then enters PLAY.
    /// </summary>
    IEnumerator CountDown()
    {
        currentState = GameState.COUNTDOWN;
        counter.text = "3";
        counter.transform.parent.gameObject.SetActive(true);
        
        yield return new WaitForSeconds(1f);
        
        AudioManager.instance.PlaySound(buttonSound);
        counter.text = "2";
        yield return new WaitForSeconds(1f);
        
        AudioManager.instance.PlaySound(buttonSound);
        counter.text = "1";
        yield return new WaitForSeconds(1f);
        
        AudioManager.instance.PlaySound(buttonSound);
        counter.text = "COMIENZA!";
        yield return new WaitForSeconds(1f);
        counter.transform.parent.gameObject.SetActive(false);
        gameCanvas.SetActive(true);

        // Regular flechas
        if(ArrowPool.instance.ArrowIsAvailable())
        {
            currentArrow = ArrowPool.instance.GetArrowFromPool();
            currentArrow.ReadyToFire();
        }

        // Poner objetivos en juego
        for(int i = 0; i < targets.Length; i ++)
        {
            targets[i].Play();
        }

        InvokeRepeating("IncremenDifficulty", 0.0f, 10.0f);
        currentState = GameState.PLAY;
    }

    public void HideHowToPlay()
    {
        AudioManager.instance.PlaySound(buttonSound);
        howToPlay.SetActive(false);
        StartCoroutine("CountDown");
    }

    public void PauseFire(bool status)
    {
        // Ignored outside PLAY; resuming shows the held arrow again.
        if (currentState != GameState.PLAY)
            return;
        pauseFire = status;
        if (!pauseFire && currentArrow)
            currentArrow.transform.parent.gameObject.SetActive(true);
    }

    public void IncremenDifficulty()
    {
        Debug.Log("Difficult added");
        // Each call cuts both by 20%: the defaults 5 and 10 become 4 and 8, then 3.2 and 6.4; with
        // the default floor of 1, the minimum reaches it on the eighth call and the maximum on the
        // eleventh.
        maxTargetStayTime *= 0.8f;
        minTargetStayTime *= 0.8f;

        // Si es menor que el limite
        if(maxTargetStayTime < minLimit)
        {
            maxTargetStayTime = minLimit;
        }

        if(minTargetStayTime < minLimit)
        {
            minTargetStayTime = minLimit;
        }
    }

    public void Reset()
    {
        // Missed arrows shrink back into the pool, stay times and counters reset, and the panel
        // returns so HideHowToPlay can start a new countdown.
        ArrowPool.instance.Restart();
        minTargetStayTime = minOriginalStayTime;
        maxTargetStayTime = maxOriginalStayTime;
        errors = 0;
        points = 0;
        arrowCounter.text = Mathf.Clamp(arrows - errors, 0, arrows).ToString("00");
        targetCounter.text = points.ToString("00");
        gameOver3DCanvasNormal.SetActive(false);
        gameOver3DCanvasRecord.SetActive(false);
        howToPlay.SetActive(true);
        currentState = GameState.HOW_TO_PLAY;
    }

    public void Exit()
    {
        // The scene name is stored under SceneToLoad before VR is turned off and the Loading scene
        // opens.
        PlayerPrefs.SetString("SceneToLoad", "Menu");
        RuntimeCardboardLoader.instance.DisableVR();

        // Cargar la scena de loading
        SceneManager.LoadScene("Loading");
    }
}
