namespace Plugin.App.Enums
{
    /// <summary>
    /// Тип запроса в очереди к NewPay
    /// </summary>
    public enum NewPayRequestType
    {
        Return,
        Cancel,
    }
}
