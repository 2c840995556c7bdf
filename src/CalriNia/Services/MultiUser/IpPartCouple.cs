namespace CalriNia.Services.MultiUser
{
    /// <summary>
    /// The same octet of two IP addresses, compared pairwise.
    /// </summary>
    public struct IpPartCouple
    {
        public byte ValOne;
        public byte ValTwo;
    }
}
