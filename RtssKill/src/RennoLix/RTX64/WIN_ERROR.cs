namespace RennoLix.RTX64
{
    /// <summary>
    /// The Win32 error codes that the real-time API's calls leave as their last error.
    /// </summary>
    public enum WIN_ERROR
    {
        ERROR_SUCCESS = 0,
        ERROR_FILE_NOT_FOUND = 2,
        ERROR_PATH_NOT_FOUND = 3,
        ERROR_ACCESS_DENIED = 5,
        ERROR_NOT_ENOUGH_MEMORY = 8,
        ERROR_NOT_SUPPORTED = 50,
        ERROR_INVALID_PARAMETER = 87,
        ERROR_NO_PROC_SLOTS = 89,
        ERROR_BUFFER_OVERFLOW = 111,
        ERROR_INSUFFICIENT_BUFFER = 122,
        ERROR_LOCK_FAILED = 167,
        ERROR_INVALID_STARTING_CODESEG = 188,
        ERROR_PIPE_BUSY = 231,
        ERROR_DEPENDENT_SERVICES_RUNNING = 1051,
        ERROR_SERVICE_NOT_ACTIVE = 1062,
        ERROR_BAD_CONFIGURATION = 1610
    }
}
