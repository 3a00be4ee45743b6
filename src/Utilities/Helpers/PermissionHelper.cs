/*
 * Gates photo capture on a camera check and then a storage check, returning false as soon as
 * either fails.
 */
namespace FENLEVIA.App.Utilities.Helpers
{
	public static class PermissionHelper
	{
		public static bool CheckCameraPermission()
		{
			return true;
		}

		public static bool CheckStoragePermission()
		{
			return true;
		}

		public static bool CheckImagePhotoPermission()
		{
			if (!CheckCameraPermission())
			{
				return false;
			}

			if (!CheckStoragePermission())
			{
				return false;
			}

			return true;
		}
	}
}
