using ATP.AT_Tournament;
using DarkTonic.MasterAudio;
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

    bool isPrizeGenerated = false;

    protected virtual void Start()
    {
        additionalInfoPanel.SetActive(false);
        miniAdditionalInfoPanel.SetActive(false);
        isPrizeGenerated = false;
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
            details = ATDefinition<GetMatchDetailsResponse_TournamentDetails>.FromJson(ATSampleFlowHelper.liveTournament.ToJson());
        }

        if (details == null)
        {
            return;
        }

        if (isPrizeGenerated)
            return;
        isPrizeGenerated = true;

        title.gameObject.SetActive(true);
        title.text = title == titleText ? details.title.ToUpper() : string.Format("{0} PRIZES", details.title.ToUpper());
        detailsPrefab.SetActive(false);
        for (int i = 0; i < details.prizeBundles.Length; i++)
        {
            GetMatchDetailsResponse_PrizeBundle bundleDetail = details.prizeBundles[i];
            GetPrizeDetailsResponse prizeDetail = null;

            for (int j = 0; j < bundleDetail.prizeIds.Length; j++)
            {
                prizeDetail = ATPrizeDepot.Instance.GetPrizeDetails(bundleDetail.prizeIds[j]);
            }

            GameObject panelPrefab = GameObject.Instantiate(detailsPrefab, scrollContent);
            panelPrefab.SetActive(true);
            Text rankingText = panelPrefab.transform.GetChild(0).GetChild(0).GetComponent<Text>();
            Text prizeText = panelPrefab.transform.GetChild(0).GetChild(2).GetComponent<Text>();
            rankingText.text =bundleDetail.rankFrom == bundleDetail.rankTo ? bundleDetail.rankFrom.ToOrdinal() : string.Format("{0} - {1}", bundleDetail.rankFrom.ToOrdinal(), bundleDetail.rankTo.ToOrdinal());
            prizeText.text = title == titleText ? prizeDetail.title.GetAmount().ToString() : prizeDetail.title;
        }
    }
}
