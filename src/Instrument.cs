using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Instrument : MonoBehaviour
{

    // vars for movement
    RectTransform                   goRT;
    public AudioSource              instrumentAudioSource;
    public GameObject               pairedPlayer;
    public Vector3                  pairedRotation;
	[SerializeField]
    private AudioClip               instrumentClip;
	public AudioClip                playerClip;
    public AudioClip                completionClip;
	public Vector3                  initPos;
    Vector3                         oldMousePos;
    GameObject                      initParent;

    // Utilisé pour les calculs de déplacement
    Vector3 screenPoint;
    Vector3 offset;

    bool                            isOk;

    bool                            isGlowing;
    bool                            m_canContinue;

    public List<Sprite>             SpriteSheet;
    public List<Image>              imgsComp;

    public List<Sprite>             attorneyFaces;
    public AudioClip                attorneyClip;
    float                           delay;
    
    // Add to list instru and player
    public void     ListInit()
    {
        GameManagerTimbre.Instance.myInstumentList.Add(this.gameObject);
    }
    // Fonction Init
    public void     Init()
    {
        goRT = gameObject.GetComponent<RectTransform>(); //Optimisation
        initParent = gameObject.transform.parent.gameObject;
        delay = Random.Range(0f , 0.7f) + 0.5f;

        instrumentAudioSource.clip                      = instrumentClip;
        initPos                                         = goRT.localPosition;
        GetComponent<InstrumentEventTriggerer>().Init();

        foreach (Image img in imgsComp)
            img.raycastTarget = true;

        isOk = false;
    }


   // Event functions
    public void MouseDown()
    { 
        oldMousePos = Input.mousePosition;    
    }

    // Pour le déclencher le son : Check si ya eu un déplacement durant le click
    // Positions de relachage + differientes que InitPos -> Cherche dans la liste players la correspondance du PairedPlayer
    // Remet l'x soit dans le menu, soit la gameObject de PairedPlayer
    public void MouseUp()
    {
        if (GameManagerTimbre.Instance.draggedObject != gameObject)
            return;
        if (Input.mousePosition == oldMousePos)
        {
            PlayClip();
            EndDrag();
        }
        else if (GameManagerTimbre.Instance.pairFound)
        {
            GameManagerTimbre.Instance.Completion();
            initParent.SetActive(false);
            UIManagerTimbre.Instance.instruMenu.GetComponent<ScrollRect>().enabled = true;
            isOk = true;
        }
        else if (GameManagerTimbre.Instance.isDragging)
            LeanTween.move(goRT, initPos, 0.3f).setEase(LeanTweenType.easeInOutSine).setOnComplete(EndDrag);
    }

    // Je remet en parent l'objet et passe l'ordre declarée au-dessus en false 
    // Si c'est le cas j'adapte à la souris
    public void InitDrag()
    {
        if (GameManagerTimbre.Instance.draggedObject != null)
            return;

        transform.SetParent(UIManagerTimbre.Instance.UIContainer.transform);
        UIManagerTimbre.Instance.instruMenu.GetComponent<ScrollRect>().enabled = false;
        initPos = goRT.localPosition;

        GameManagerTimbre.Instance.isDragging = true;
        GameManagerTimbre.Instance.draggedObject = gameObject;
        // je déclare que si je drag, la fonction ne peut pas etre appelé
        foreach (Image img in imgsComp)
            img.raycastTarget = false;
    }

    // Le truc magique -> Dis ou bouger la souris
    public void MouseDrag()
    {
        if (GameManagerTimbre.Instance.draggedObject != gameObject)
            return;
  		transform.position = Input.mousePosition;
    }


    // Calade instrument dans le bon parent, dé-bloque les fonctions "MouseDrag"
    // et l'ordre de transform en avant en "true" de facon qu'il puisse etre appelé à nouveau
    private void EndDrag()
    {
            transform.SetParent(initParent.transform);
            this.goRT.anchoredPosition = Vector2.zero;
            UIManagerTimbre.Instance.instruMenu.GetComponent<ScrollRect>().enabled = true;
            GameManagerTimbre.Instance.isDragging        = false;
            GameManagerTimbre.Instance.draggedObject     = null;
            foreach (Image img in imgsComp)
                img.raycastTarget = true;
    }

// Fonction pour le son : clip set dans l'init

    public void PlayClip()
    {
        foreach (GameObject gO in GameManagerTimbre.Instance.selectedInstruments)
            gO.GetComponent<Instrument>().instrumentAudioSource.Stop();
        foreach (GameObject gO in GameManagerTimbre.Instance.pairedInstruments)
            gO.GetComponent<Instrument>().instrumentAudioSource.Stop();

        foreach (GameObject gO in GameManagerTimbre.Instance.selectedPlayers)
            gO.GetComponent<InstrumentPlayer>().playerAudioSource.Stop();
        foreach (GameObject gO in GameManagerTimbre.Instance.pairedPlayers)
            gO.GetComponent<InstrumentPlayer>().playerAudioSource.Stop();

        StopAllCoroutines();
        instrumentAudioSource.Play();
        isGlowing = true;
    }


    public IEnumerator checkEndSound(UnityAction callback)
    {
        while (true)
        {
            if (instrumentAudioSource.isPlaying == false)
            {
                callback();
                yield break;
            }
            yield return  null;
        }
    }
}
