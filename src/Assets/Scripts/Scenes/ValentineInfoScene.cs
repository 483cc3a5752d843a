/*
 * Runs a three-page info walkthrough driven by one next button, or, during the white day event, a
 * single screen whose buttons just close it. Initialization finds the prefab children, wires the
 * back and next buttons and picks the skin. After that, both buttons move m_currIndex by one and
 * pass it to _DoActionByIndex. That method shows the matching page object, or exits the scene once
 * the index leaves the range 0 to 2, and then refreshes the page label.
 */
using UnityEngine;
using PRIRORA.UI;

public class ValentineInfoScene : Scene
{

    private GameObject m_rootObj = null;
    /// <summary>
    /// Current page, 0 to 2 while a page is shown; -1 and 3 are the exit values reached by stepping
    /// past either end.
    /// </summary>
    private int m_currIndex = 0;
    private TextMesh m_pageMesh = null;
    private GameObject[] m_popObjs = null;

    /// <summary>
    /// Child text of the next button label; m_okMesh2 is the label's own mesh. Both always get the
    /// same string, so the label reads the same whether or not it is pressed.
    /// </summary>
    private TextMesh m_okMesh = null;
    private TextMesh m_okMesh2 = null;

    private GameObject m_whiteDayObj = null;

    protected override void _InitializeScene(params object[] param)
    {
        // Root
        m_rootObj = ResourceLoader.GetResource(PrefabID.ValentineInfoRoot, true);
        if (m_rootObj == null) { return; }

        Transform bgTrans   = m_rootObj.transform.FindChild("bg");
        Transform pageTrans = m_rootObj.transform.FindChild("page number");
        Transform nextTrans = m_rootObj.transform.FindChild("next button");
        Transform backTrans = m_rootObj.transform.FindChild("UPPER_LEFT/back button");

        // Stretches the background to the screen's width and height before the whole root is
        // auto-positioned.
        UtilityLib.SetLossyScale(bgTrans, new Vector3(Screen.width, Screen.height, 1f));
        UILib.AutoPositionOnScreen(m_rootObj);


        // Page Number
        if(pageTrans!=null)
        {
            m_pageMesh = pageTrans.GetComponent<TextMesh>();
        }

        // Back button
        if(backTrans!=null)
        {
            UIButton backButton = UILib.AddDefaultButton(backTrans, OnDeviceBackButtonPress);
            backButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, 
                null,
                ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
        }

        // Next button
        if(nextTrans!=null)
        {
            UIButton nextButton = UILib.AddDefaultButton(nextTrans, _OnNextButtonPress);
            nextButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, 
                null,
                ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

            Transform textTrans = nextTrans.FindChild("text");
            MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
            m_okMesh2 = textTrans.GetComponent<TextMesh>();
            m_okMesh = textTrans.GetChild(0).GetComponent<TextMesh>();

            // Pressed look: on hover over, the label drops to y -3.48 and its own renderer is
            // hidden, leaving only the child text visible; hover off restores y 5 and the
            // renderer.
            nextButton.HoverOffDeleg = () =>
            {
                textTrans.localPosition = new Vector3(0f, 5f, 0f);
                textMesh.enabled = true;
            };
            nextButton.HoverOverDeleg = () =>
            {
                textTrans.localPosition = new Vector3(0f, -3.48f, 0f);
                textMesh.enabled = false;
            };
        }


        // Populate Pop Refs
        m_popObjs = new GameObject[3];
        // Children named "0", "1" and "2" are the three normal pages; "3" is the white day page,
        // held separately below.
        for (int ii = 0; ii < 3; ++ii)
        {
            m_popObjs[ii] = m_rootObj.transform.FindChild(ii.ToString()).gameObject;
        }

        m_whiteDayObj = m_rootObj.transform.FindChild("3").gameObject;

        // Skin for white Day
        if(GameParam.IsWhiteDayEvent)
        {
            // Hide normal pop ups
            foreach(GameObject popObj in m_popObjs)
            {
                if (popObj != null)
                    popObj.SetActive(false);
            }

            // Change text to Ok
            UtilityLib.ChangeText(m_okMesh, "Ok");
            UtilityLib.ChangeText(m_okMesh2, "Ok");


            // Hide page number
            pageTrans.gameObject.SetActive(false);

            // Move next button to center.
            nextTrans.localPosition = Vector3.down * 372f;
        }
        else
        {
            // Hide white day pop ups.
            m_whiteDayObj.SetActive(false);

            // Shows page 0 at once, which also sets the label to "1/3".
            _DoActionByIndex(m_currIndex);
        }
    }

    public override void OnDeviceBackButtonPress()
    {
        // Once the index reaches -1 the scene is already leaving, and further back presses do
        // nothing.
        if (m_currIndex < 0)
            return;

        --m_currIndex;
        _DoActionByIndex(m_currIndex);
    }

    private void _DoActionByIndex(int index)
    {
        if (m_popObjs == null)
            return;

        // Exit right away on white day skin.
        if(GameParam.IsWhiteDayEvent)
        {
            // The white day skin has only one screen, so any press, next or back, closes the
            // scene.
            if(SceneManager.Instance!=null)
                SceneManager.Instance.ExitCurrentScene();
            return;
        }
        else
        {
            // Reset to "Next" on every step, so going back from the last page undoes its "Ok".
            UtilityLib.ChangeText(m_okMesh, "Next");
            UtilityLib.ChangeText(m_okMesh2, "Next");
        }


        // The switch reads m_currIndex, which every caller passes as index. Worked: next on page 2
        // makes 3 and exits; back on page 0 makes -1 and exits.
        switch(m_currIndex)
        {
            // Exit condition
            case -1:
                if(SceneManager.Instance!=null)
                    SceneManager.Instance.ExitCurrentScene();
                break;

            // Exit Condition
            case 3:
                if (SceneManager.Instance != null)
                    SceneManager.Instance.ExitCurrentScene();
                break;

            // Valid Info screens.
            default:
                // The last page relabels the button "Ok", because the next press leaves the scene.
                if (m_currIndex == 2)
                {
                    UtilityLib.ChangeText(m_okMesh, "Ok");
                    UtilityLib.ChangeText(m_okMesh2, "Ok");
                }
                
                for(int ii = 0; ii < 3; ++ii)
                {
                    // Exactly one page object is active: the one whose slot equals the index.
                    m_popObjs[ii].SetActive(m_currIndex == ii);
                }
                break;
        }
        _UpdatePageNumber();
    }

    private void _OnNextButtonPress()
    {
        // Stops at 3, so presses after the exit step cannot push the index further.
        if (m_currIndex > 2)
            return;

        ++m_currIndex;
        _DoActionByIndex(m_currIndex);
    }

    private void _UpdatePageNumber()
    {
        if (m_pageMesh == null)
            return;

        // Index 0 shows "1/3" and index 2 shows "3/3".
        m_pageMesh.text = (m_currIndex + 1).ToString() + "/3";
    }

    protected override bool _HasInitializeScene()
    {
        // Reports not initialized only when the root prefab failed to load.
        if (m_rootObj == null)
            return false;

        return true;
    }


}
