using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the player's own leaderboard row in view by scrolling the content so that row is at the top.
/// </summary>
public class ScrollItemStayAide
{
    public void Refresh(TournamentPanel panel)
    {
        panel.GetComponentInChildren<ScrollRect>(true).content.anchoredPosition = Vector2.zero;
    }

    public void Setup(TournamentPanel panel, int index, GameObject row, Transform content)
    {
        float rowHeight = row.GetComponent<RectTransform>().sizeDelta.y;
        ((RectTransform)content).anchoredPosition = new Vector2(0, index * rowHeight);
    }
}
