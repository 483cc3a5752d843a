/*
 * Plays a senpai's CG event as click-through text, with his CG picture revealed part way through.
 * _InitializeScene reads the character index, the CGType and an optional viewer status. It then
 * picks one line set from GameParam and one sprite from the static tables, hides the CG and shows
 * the first line. Each next or device back press goes through _OnNextButtonPress, which advances
 * m_lineIndex, turns the CG on at an empty line and fills in names with _FillNames. After the last
 * line, _OnExitScene clears the matching new-CG flag and leaves through a black fade.
 */
using System.Collections.Generic;
using UnityEngine;
using PRIRORA.UI;

/// <summary>
/// Kind of a senpai's CG event.
/// </summary>
public enum CGType
{
    DATE = 1,
    BDAY_DATE
}

/// <summary>
/// What the event viewer has shown of a senpai's dates.
/// </summary>
public class EventViewerData
{
    public enum Status
    {
        VIEWED_ONCE = 1,
        VIEWED_TWICE
    }
}

/// <summary>
/// A senpai's CG event: its lines one by one, the CG shown at the empty line. Opened with a character index,
/// a CGType and, for a date, the viewer's status after it (VIEWED_TWICE is his second date).
/// </summary>
public class CGEventScene : Scene
{
    // CG of each senpai's dates (two for the senpais with two), by character index.
    public static readonly SpriteID[][] s_dateSprites = new SpriteID[][]
    {
        new SpriteID[] { SpriteID.Nerd_Senpai_CG },
        new SpriteID[] { SpriteID.Young_Senpai_CG },
        new SpriteID[] { SpriteID.Lazy_Senpai_CG },
        new SpriteID[] { SpriteID.Art_Club_Senpai_CG },
        new SpriteID[] { SpriteID.Matsuri_Senpai_CG },
        new SpriteID[] { SpriteID.Science_Lab_Senpai_CG },
        new SpriteID[] { SpriteID.Gamer_Senpai_CG },
        new SpriteID[] { SpriteID.Gourmet_Club_Senpai_CG },
        new SpriteID[] { SpriteID.Delinquent_Senpai_CG },
        new SpriteID[] { SpriteID.Basketball_Captain_Senpai_CG },
        new SpriteID[] { SpriteID.Drama_Club_Senpai_CG },
        new SpriteID[] { SpriteID.Goat_Senpai_CG },
        new SpriteID[] { SpriteID.Calligraphy_Club_Senpai_CG },
        new SpriteID[] { SpriteID.Butler_Senpai_CG },
        new SpriteID[] { SpriteID.Student_Council_President_Senpai_CG },
        new SpriteID[] { SpriteID.Crammer_Senpai_CG, SpriteID.Crammer_Senpai_CG2 },
        new SpriteID[] { SpriteID.Idol_Senpai_CG, SpriteID.Idol_Senpai_CG2 },
        new SpriteID[] { SpriteID.Rocker_Senpai_CG, SpriteID.Rocker_Senpai_CG2 },
        new SpriteID[] { SpriteID.Sensei_Senpai_CG, SpriteID.Sensei_Senpai_CG2 },
        new SpriteID[] { SpriteID.Childhood_Friend_Senpai_CG, SpriteID.Childhood_Friend_Senpai_CG2 },
        new SpriteID[] { SpriteID.Sensei_CG, SpriteID.Sensei_CG2 },
        new SpriteID[] { SpriteID.Playboy_CG, SpriteID.Playboy_CG2 },
        new SpriteID[] { SpriteID.Cupid_CG },
        new SpriteID[] { SpriteID.TeaCeremony_CG },
        new SpriteID[] { SpriteID.Archery_CG },
        new SpriteID[] { SpriteID.Ninja_CG },
    };

    /// <summary>
    /// Only indices 23 to 25 are keys, so any other index that takes the VIEWED_TWICE branch in
    /// _InitializeScene throws KeyNotFoundException at the lookup.
    /// </summary>
    public static readonly Dictionary<int, SpriteID> s_secondDateSprites = new Dictionary<int, SpriteID>
    {
        { 23, SpriteID.TeaCeremony_CG2 },
        { 24, SpriteID.Archery_CG2 },
        { 25, SpriteID.Ninja_CG2 },
    };

    /// <summary>
    /// Only index 18 is a key, so a BDAY_DATE opened for any other senpai throws at the lookup in
    /// _InitializeScene.
    /// </summary>
    public static readonly Dictionary<int, SpriteID> s_bdaySprites = new Dictionary<int, SpriteID>
    {
        { 18, SpriteID.Sensei_Senpai_CG_Birthday },
    };

    private GameObject m_rootObj;
    private Character m_character;
    private CGType m_cgType;
    private EventViewerData.Status m_status;
    private string[] m_lines;
    private int m_lineIndex = -1;
    private UIText m_text;
    private GameObject m_cgObj;

    protected override void _InitializeScene(params object[] param)
    {
        m_character = CharacterManager.Instance.GetCharacterFromIndex((int)param[0]);
        m_cgType = (CGType)(int)param[1];
        // A missing third parameter counts as a first viewing, so only a caller that passes
        // VIEWED_TWICE gets the second-date lines.
        m_status = param.Length > 2 ? (EventViewerData.Status)(int)param[2] : EventViewerData.Status.VIEWED_ONCE;

        m_rootObj = ResourceLoader.GetResource(PrefabID.CGEventRoot, true);
        if (m_rootObj == null)
        {
            return;
        }

        _SetUpRoot(m_rootObj);

        int charIndex = m_character.CharacterIndex;
        SpriteID cgSprite;
        if (m_cgType == CGType.BDAY_DATE)
        {
            m_lines = GameParam.s_cgBirthdayText[charIndex];
            cgSprite = s_bdaySprites[charIndex];
        }
        else if (m_status == EventViewerData.Status.VIEWED_TWICE)
        {
            m_lines = GameParam.s_cgSecondText[charIndex];
            cgSprite = s_secondDateSprites[charIndex];
        }
        else
        {
            // s_cgTexts holds every date in character order, two for the senpais with two.
            int cgIndex = (m_character.CGNum > 1 && m_character.IsCGUnlocked(1)) ? 1 : 0;
            // cgIndex picks the second date once it is unlocked, else the first. The text index
            // then adds the CGNum of every earlier character: if characters 0 to 2 have CGNum 1, 1
            // and 2, character 3 on its second date reads s_cgTexts[1+1+2+1] = s_cgTexts[5].
            int textIndex = cgIndex;
            for (int i = 0; i < charIndex; ++i)
            {
                textIndex += CharacterManager.Instance.CharacterList[i].CGNum;
            }
            m_lines = GameParam.s_cgTexts[textIndex];
            cgSprite = s_dateSprites[charIndex][cgIndex];
        }

        Transform cgTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/cg");
        UtilityLib.ChangeSprite(cgTrans, ResourceLoader.GetResource(cgSprite));
        m_cgObj = cgTrans.gameObject;
        m_cgObj.SetActive(false);

        m_text = new UIText(m_rootObj.transform.FindChild("LOWER_CENTER/text box/text"));

        _AddButton(m_rootObj, "LOWER_CENTER/next button", _OnNextButtonPress, SVGAssetID.CGNextButtonPress);

        _OnNextButtonPress();
    }

    protected override bool _HasInitializeScene()
    {
        return _HasLoadedRoot(m_rootObj);
    }

    public override void OnDeviceBackButtonPress()
    {
        _OnNextButtonPress();
    }

    private void _OnNextButtonPress()
    {
        ++m_lineIndex;
        // An empty line is never shown: it turns the CG on and is stepped over, so one press
        // reveals the CG and shows the line after it. The length test comes first so the read
        // stays inside the array.
        if (m_lineIndex < m_lines.Length && m_lines[m_lineIndex] == string.Empty)
        {
            m_cgObj.SetActive(true);
            ++m_lineIndex;
        }

        // Also reached when the empty marker is the last entry; the scene then exits on the same
        // press that turned the CG on.
        if (m_lineIndex >= m_lines.Length)
        {
            _OnExitScene();
            return;
        }

        m_text.SetText(_FillNames(m_lines[m_lineIndex]));
    }

    // "@" is the senpai, "_" the player, a leading "N:" the senpai of index N.
    private string _FillNames(string line)
    {
        // A leading number before the first colon names another speaker: "3: Hello" becomes
        // character 3's name followed by ": Hello". A line that starts with a colon, or whose
        // prefix doesn't parse as an int, is left as it is.
        int colon = line.IndexOf(':');
        int otherIndex;
        if (colon > 0 && int.TryParse(line.Substring(0, colon), out otherIndex))
        {
            line = CharacterManager.Instance.GetCharacterFromIndex(otherIndex).CharacterName + line.Substring(colon);
        }

        return line.Replace("@", m_character.CharacterName)
            .Replace("_", DataManager.Instance.Get(DataManager.DataID.PlayerName).ToString());
    }

    private void _OnExitScene()
    {
        // Only dates clear a flag; a birthday event clears none. The status picks the same date
        // whose lines _InitializeScene chose.
        if (m_cgType == CGType.DATE)
        {
            if (m_status == EventViewerData.Status.VIEWED_TWICE)
            {
                m_character.IsCGNew2 = false;
            }
            else
            {
                m_character.IsCGNew = false;
            }
        }

        // Input goes off so no press can advance or exit again during the fade; the scene leaves
        // only after the fade to black ends.
        UIManager.IsActive = false;
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, () =>
        {
            if (SceneManager.Instance != null)
            {
                SceneManager.Instance.ExitCurrentScene();
            }
        });
    }
}
