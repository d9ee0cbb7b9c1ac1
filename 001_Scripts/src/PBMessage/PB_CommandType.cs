namespace PBMessage
{
    /// <summary>
    /// PB_Command.type, 与 Battle.Command.CommandType 的数值相同
    /// </summary>
    public enum PB_CommandType
    {
        /// <summary>
        /// No zero value; Battle's None = 0 has no counterpart here.
        /// </summary>
        E_Rhythm = 1,
        E_Relive = 2,
        E_Skill = 3,
    }
}
