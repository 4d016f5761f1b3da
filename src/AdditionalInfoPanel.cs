/*
 * Fills two tournament prize panels, a full one and a mini one, with one row per prize bundle of
 * the current tournament. Each Show method activates its panel and passes its own row template,
 * scroll content and title Text to GeneratePrizes. GeneratePrizes reads the details from the
 * current match, or else from the live tournament. A set of already filled scroll contents makes
 * each panel build its rows once, so later opens only reactivate it.
 */
using ATP.AT_Tournament;
using DarkTonic.MasterAudio;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdditionalInfoPanel : Manager<AdditionalInfoPanel>
{
    [SerializeField]
    GameObject additionalInfoPanel = null, miniAdditionalInfoPanel = null;
    [SerializeField]
    GameObject prizesPanelDetailsPrefab;
    [SerializeField]
    Transform additionalInfoScrollContent = null, additionalMiniInfoScrollContent = null;
    [SerializeField]
    GameObject prizesMiniPanelDetailsPrefab;
    [SerializeField]
    Text additionalInfoTournamentTitle = null, titleText = null;

    /// <summary>
    /// Scroll contents that already hold rows. Start clears it, and GeneratePrizes adds to it only
    /// after tournament details were found, so a call made while no details exist can still fill
    /// the panel later.
    /// </summary>
    HashSet<Transform> prizeGeneratedContents = new HashSet<Transform>();

    protected virtual void Start()
    {
        additionalInfoPanel.SetActive(false);
        miniAdditionalInfoPanel.SetActive(false);
        prizeGeneratedContents.Clear();
    }
    public void ShowAdditionalInfoPanel()
    {
        MasterAudio.PlaySoundAndForget("ui_buttonclick");
        additionalInfoPanel.gameObject.SetActive(true);
        GeneratePrizes(prizesPanelDetailsPrefab, additionalInfoScrollContent, additionalInfoTournamentTitle);
    }
    public void ShowMiniAdditionalInfoPanel()
    {
        miniAdditionalInfoPanel.gameObject.SetActive(true);
        GeneratePrizes(prizesMiniPanelDetailsPrefab, additionalMiniInfoScrollContent, titleText);
    }
    public virtual void Close()
    {
        MasterAudio.PlaySoundAndForget("ui_buttonclick");
        additionalInfoPanel.gameObject.SetActive(false);
    }
    
    public void CloseMiniAdditionalInfo()
    {
        miniAdditionalInfoPanel.gameObject.SetActive(false);
    }

    void GeneratePrizes(GameObject detailsPrefab,Transform scrollContent,Text title = null)
    {
        GetMatchDetailsResponse_TournamentDetails details = null;
        if (ATSampleFlowHelper.currentMatch != null)
        {
            details = ATSampleFlowHelper.currentMatch.tournamentDetails;
        }
        if (details == null && ATSampleFlowHelper.liveTournament != null)
        {
            // The live tournament is converted by serialising it to JSON and parsing that text as
            // the details type.
            details = ATDefinition<GetMatchDetailsResponse_TournamentDetails>.FromJson(ATSampleFlowHelper.liveTournament.ToJson());
        }

        if (details == null)
        {
            return;
        }

        if (!prizeGeneratedContents.Add(scrollContent))
            return;

        title.gameObject.SetActive(true);
        // Comparing against titleText tells the mini panel from the full one. The mini title is
        // the upper-cased tournament title, and the full one gets ' PRIZES' appended.
        title.text = title == titleText ? details.title.ToUpper() : string.Format("{0} PRIZES", details.title.ToUpper());
        // The template stays hidden, and each clone is switched on right after Instantiate.
        detailsPrefab.SetActive(false);
        for (int i = 0; i < details.prizeBundles.Length; i++)
        {
            GetMatchDetailsResponse_PrizeBundle bundleDetail = details.prizeBundles[i];
            GetPrizeDetailsResponse prizeDetail = null;
            string prizeTitles = string.Empty;
            int prizeAmount = 0;

            for (int j = 0; j < bundleDetail.prizeIds.Length; j++)
            {
                prizeDetail = ATPrizeDepot.Instance.GetPrizeDetails(bundleDetail.prizeIds[j]);
                // Titles are joined with ', ', so prizes titled A and B give 'A, B'. Their amounts
                // from GetAmount are summed, and the mini panel shows that sum instead.
                prizeTitles += (j > 0 ? ", " : string.Empty) + prizeDetail.title;
                prizeAmount += prizeDetail.title.GetAmount();
            }

            GameObject panelPrefab = GameObject.Instantiate(detailsPrefab, scrollContent);
            panelPrefab.SetActive(true);
            // Relies on the template's first child holding the rank Text at child 0 and the prize
            // Text at child 2.
            Text rankingText = panelPrefab.transform.GetChild(0).GetChild(0).GetComponent<Text>();
            Text prizeText = panelPrefab.transform.GetChild(0).GetChild(2).GetComponent<Text>();
            // A bundle covering one rank shows a single ordinal, while ranks 4 to 10 show both
            // ordinals joined by ' - '.
            rankingText.text =bundleDetail.rankFrom == bundleDetail.rankTo ? bundleDetail.rankFrom.ToOrdinal() : string.Format("{0} - {1}", bundleDetail.rankFrom.ToOrdinal(), bundleDetail.rankTo.ToOrdinal());
            prizeText.text = title == titleText ? prizeAmount.ToString() : prizeTitles;
        }
    }
}
