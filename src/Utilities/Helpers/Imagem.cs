/*
 * Lets the user take a photo and record it as an image linked to an identifier, opens a gallery
 * page of the images linked to one, and loads image files into displayable sources. TakePicture
 * checks for a camera, saves the photo under a name built from the new record's Id, and then
 * upserts the record. ShowGallery fetches the linked images before pushing the gallery page.
 */
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Views;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;

namespace FENLEVIA.App.Utilities.Helpers
{
	public static class Imagem
	{
		public static async Task TakePicture(IImageService imageService, IFileService fileService, string idVinculo, IDeviceActionService deviceActionService, Plugin.Settings.Abstractions.ISettings settings)
		{
			Analytics.TrackEvent("Capturando imagem");
			Task.Delay(10).Wait();

			// Without a usable camera the method returns with no message and saves nothing.
			if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
			{
				return;
			}

			if (!PermissionHelper.CheckImagePhotoPermission())
				return;

			var image = new MPImage
			{
				IdVinculo = idVinculo
			};

			int compressionQuality = Settings.PhotoQuality;

			// The photo quality setting, 100 unless changed, becomes the JPEG compression quality.
			var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions()
			{
				Directory = "LanveVik",
				Name = $"{image.Id}.png",
				CompressionQuality = compressionQuality,
				DefaultCamera = CameraDevice.Rear
			});

			// A cancelled capture yields no file or path, so no record is written.
			if (file?.Path == null)
				return;

			image.Path = file.Path;

			// The record is upserted with the photo path while a non-cancelable loading dialog is
			// shown.
			await deviceActionService.ShowLoadingAsync(AppResources.Saving, cancelable: false);
			await imageService.UpsertAsync(image);
			file.Dispose();
			await deviceActionService.HideLoadingAsync();
		}

		public static Byte[] GetImageAsByteArray(string imageFilePath)
		{
			FileStream fileStream = new FileStream(imageFilePath, FileMode.Open, FileAccess.Read);
			BinaryReader binaryReader = new BinaryReader(fileStream);
			// Reads the whole file in one call, so its length must fit in an int.
			return binaryReader.ReadBytes((int)fileStream.Length);
		}

		public static async Task ShowGallery(IImageService imageService, IDeviceActionService deviceActionService, string idVinculo)
		{
			try
			{
				Task.Delay(100).Wait();

				// An empty link id returns before any loading dialog is shown.
				if (string.IsNullOrEmpty(idVinculo))
					return;

				await deviceActionService.ShowLoadingAsync(AppResources.LoadingImagens, cancelable: false);
				var images = await imageService.GetByIdVinculoAsync(idVinculo);
				var gallery = new ImagesPage($"{AppResources.Galeria}", idVinculo, images);
				await deviceActionService.HideLoadingAsync();
				await App.NavigatePushAsync(gallery);
			}
			catch (Exception ex)
			{
				deviceActionService.Toast(AppResources.Fail, longDuration: false);
				// The user sees a failure toast, and the caller still receives the exception.
				throw ex;
			}
		}


		/// <summary>
		/// Each file is read into memory at once, and every stream request gets a new MemoryStream
		/// over those bytes, so the source can be loaded again and again; the same images are
		/// returned.
		/// </summary>
		public static IEnumerable<MPImage> UpdateContent(this IEnumerable<MPImage> images)
		{
			foreach (var image in images)
			{
				var bytes = File.ReadAllBytes(image.Path);
				image.ImageSource = new StreamImageSource
				{
					Stream = (o) => Task.FromResult((Stream)new MemoryStream(bytes))
				};
			}
			return images;
		}
	}
}
