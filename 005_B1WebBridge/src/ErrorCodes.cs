namespace B1WebBridge
{
    // Codes defined with offset of -400 for HTTP error code
    public enum B1iErrCode
    {
        /// <summary>
        /// Evaluates to -500; IMCEServerDown is computed from it.
        /// </summary>
        B1iServerDown        = (-400 - 100),    // Server unreachable
        B1iNoAuthentication  =    (-400 -1),    // No authentication code
        B1iPasswordWrong     =    (-400 -2),    // Password incorrect
    }

    public enum IMCEErrCode
    {
        /// <summary>
        /// Derived from B1iServerDown (-500), so changing that value also shifts both IMCE codes.
        /// </summary>
        IMCEServerDown = (int)B1iErrCode.B1iServerDown - 100,  // = -600, server unreachable
        IMCENoAuthentication = IMCEServerDown - 1,  // No authentication code, -601
    }
   
}
