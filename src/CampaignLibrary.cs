/*
 * Asset holding one main campaign and an array of special campaigns, both exposed read-only.
 */
using UnityEngine;

public class CampaignLibrary : ScriptableObject
{
    [SerializeField]
    private Campaign m_MainCampaignData;

    [SerializeField]
    private Campaign[] m_SpecialCampaignData;

    public Campaign MainCampaignData => m_MainCampaignData;

    public Campaign[] SpecialCampaignData => m_SpecialCampaignData;
}
