/*
 * Lists a level's instruments, players and ghost players, and registers them with GameManagerTimbre.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelManagerTimbre : MonoBehaviour
{
    public List<Instrument>             levelInstrument;
    public List<InstrumentPlayer>       levelInstrumentPlayer;
    public List<GhostInstrumentPlayer>  levelInstrumentPlayerM2;
    public Transform                    answererTransformParent;
    public bool                         remindersOn;

    // Mode classique
    public void     InitInstruments()
    {
        // Both init paths make this level the manager's current one, so whichever init ran last
        // decides which level that is.
        GameManagerTimbre.Instance.currentLevelManager = this;
        foreach (Instrument instrument in levelInstrument)
            instrument.ListInit();
        // Players are added without checking for duplicates, so a second call lists each player
        // again.
        foreach (InstrumentPlayer player in levelInstrumentPlayer)
            GameManagerTimbre.Instance.myInstumentPlayersList.Add(player.gameObject);
    }

    // Mode fantôme
    public void     InitInstrumentsM2()
    {
        GameManagerTimbre.Instance.currentLevelManager = this;
        // Ghost mode leaves levelInstrument and levelInstrumentPlayer untouched and initialises
        // only the ghost players.
        foreach (GhostInstrumentPlayer ghost in levelInstrumentPlayerM2)
            ghost.Init();
    }
}
