/*
 * Maps portal error numbers to names. The explicit values are not sequential, so casting an
 * unlisted int yields an unnamed enum value.
 */
namespace Alvario.PortalConnectionHandler {

  public enum PortalErrorCode {
		LoginInvalidCredentials = 102,
		LoginBlockedAccount = 245,
		RegisterBadConsumerKey = 10,
		RegisterInvalidName = 12,
		RegisterInvalidEmail = 13,
		RegisterInvalidPassword = 14,
		FailedUnknown = 15
	}

}
