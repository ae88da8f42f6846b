namespace TALNETRO
{
    /// <summary>
    /// One value per backend call. NetworkRequest picks its timeout and its failure path by it.
    /// </summary>
    public enum REST
    {
        LOGIN,
        CHECK_VERSION,
        GET_ASSET_BUNDLE,
        ASSET_BUNDLE_LOADED,
        GET_TALNETRO_ADS,
        ADD_APP_BONUS_CREDIT,
        BACKUP,
        CHECK_CONNECTION,
        SUBMIT_SCORE,
        ADD_USER_SCORE_LB,
        ADD_USER_SCORE_PA_LB,
        GET_CURRENT_COUNTDOWN
    }
}
