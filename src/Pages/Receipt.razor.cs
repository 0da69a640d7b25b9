/*
 * Drives a receipt page: the user scans a receipt QR code, sees the receipt fetched for that code,
 * attaches a photo and submits both. BuildRenderTree builds all markup by hand from shared fields:
 * _model holds the scanned code and the photo as base64, _receipt holds the lookup result, and
 * _success, _hideModal and _isItemsOpen hold view state. DoScanAsync fills _model.QRCode and
 * _receipt, TakePictureAsync fills _model.Image, and SendAsync passes both objects to the facade
 * and resets them on success. Every handler is wired through EventCallback.Factory with this
 * component as receiver, so Blazor re-renders after each handler finishes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Views;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Media;
using Tickets.Api.Clients;
using Tickets.Business.Facades;
using Tickets.DTOs;
using Tickets.UI.Services;


namespace Tickets.UI.Pages;
/// <summary>
/// Markup is written directly into BuildRenderTree rather than a template, so every sequence number
/// below is a literal chosen per source position.
/// </summary>
[Route("/receipts")]
public class Receipt : ComponentBase
{
    /// <summary>
    /// Blazor assigns [Inject] properties after construction and before any lifecycle method, so
    /// these are only usable from render and handler code, never from a constructor.
    /// </summary>
    [Inject]
    private IPictureTransformer _transformer { get; set; }

    [Inject]
    private ReceiptFacade _facade { get; set; }

    [Inject]
    private EkasaClient _client { get; set; }

    /// <summary>
    /// Carries the scanned QR text and the attached photo, and is the second argument to the
    /// facade's SendAsync; a new instance replaces it after a successful send.
    /// </summary>
    private ReceiptQRDto _model = new ReceiptQRDto();
    /// <summary>
    /// Starts as an empty instance rather than null so the first render can call IsEmpty; its
    /// IsEmpty decides between the not-found text and the detail block and disables the send
    /// button.
    /// </summary>
    private ReceiptDto _receipt = new ReceiptDto();
    private bool _hideModal = true;
    /// <summary>
    /// Tri-state banner flag: null shows no banner, true shows the green one and false shows the
    /// red one; DoScanAsync resets it to null.
    /// </summary>
    private bool? _success = null;
    /// <summary>
    /// Items list starts collapsed; the +/- control flips this flag.
    /// </summary>
    private bool _isItemsOpen = false;

    /// <summary>
    /// The renderer diffs frames by sequence number, so each call site keeps one fixed number
    /// across renders, and calls inside the items loop reuse the same numbers on every iteration
    /// instead of counting upward.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "main");
        builder.AddAttribute(1, "class", "relative flex flex-col p-4 bg-slate-50");

        // With _success null neither branch runs, so no banner appears between a scan and the next
        // send.
        if (_success == true)
        {
            builder.AddMarkupContent(2, "<div class=\"p-2 rounded-lg mb-3 flex justify-center bg-green-200 border border-green-400\">Nahrávanie bolo úspešné.</div>");
        }
        else if (_success == false)
        {
            builder.AddMarkupContent(3, "<div class=\"p-2 rounded-lg mb-3 flex justify-center bg-red-200 border border-red-400\">Pri nahrávaní došlo k chybe.</div>");
        }

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "flex flex-col gap-1 mt-2 mb-12");

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "form__group");
        builder.AddMarkupContent(8, "<label class=\"form__label\">Naskenovaný QR kód</label>\r\n            ");
        builder.OpenElement(9, "input");
        builder.AddAttribute(10, "type", "text");
        builder.AddAttribute(11, "class", "form__input cursor-pointer");
        // The input cannot be typed into; its value changes only when DoScanAsync sets
        // _model.QRCode.
        builder.AddAttribute(12, "readonly");
        builder.AddAttribute(13, "value", BindConverter.FormatValue(_model.QRCode));
        // The binder writes a changed value back into _model.QRCode, and SetUpdatesAttributeName
        // tells the renderer that this handler updates "value" so the DOM value and the field stay
        // in step.
        builder.AddAttribute(14, "onchange", EventCallback.Factory.CreateBinder(this, value => _model.QRCode = value, _model.QRCode));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        // Details appear only after a code was scanned; an empty lookup result then shows the
        // not-found hint instead of the receipt.
        if (!_model.IsEmpty)
        {
            if (_receipt.IsEmpty)
            {
                builder.AddMarkupContent(15, "<div class=\"form__group\"><label class=\"form__label\">Detail bločku</label>\r\n                    <span class=\"text-center text-sm text-slate-500\">Naskenovaný bloček sa nenašiel, skontrolujte pripojenie na internet alebo skúste naskenovať znovu.</span></div>");
            }
            else
            {
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "form__group");
                builder.AddMarkupContent(18, "<label class=\"form__label\">Detail bločku</label>\r\n                    ");
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "flex flex-col gap-2 rounded-lg border border-slate-300 bg-white p-2 text-sm text-slate-600");

                builder.OpenElement(21, "div");
                builder.AddAttribute(22, "class", "flex items-center justify-between");
                builder.AddMarkupContent(23, "<span>Celková cena vrátane DPH:</span>\r\n                            ");
                builder.OpenElement(24, "span");
                builder.AddAttribute(25, "class", "font-medium");
                // Formats with two decimals under the current culture, so a total of 12.5 shows as
                // 12.50 followed by the euro sign.
                builder.AddContent(26, _receipt.Receipt.TotalPrice.ToString("0.00"));
                builder.AddMarkupContent(27, "€");
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(28, "\r\n                        ");

                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "class", "flex items-center justify-between");
                builder.AddMarkupContent(31, "<span>Počet položiek:</span>\r\n                            ");
                builder.OpenElement(32, "span");
                builder.AddAttribute(33, "class", "font-medium");
                builder.AddContent(34, _receipt.Receipt.Items.Count);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(35, "\r\n                        ");

                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "flex items-center justify-between");
                builder.AddMarkupContent(38, "<span>Dátum vystavenia:</span>\r\n                            ");
                builder.OpenElement(39, "span");
                builder.AddAttribute(40, "class", "font-medium");
                builder.AddContent(41, _receipt.Receipt.IssueDate);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(42, "\r\n                        ");

                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "flex items-center justify-between");
                builder.AddMarkupContent(45, "<span>Miesto:</span>\r\n                            ");
                builder.OpenElement(46, "span");
                builder.AddAttribute(47, "class", "font-medium");
                builder.AddContent(48, _receipt.Receipt.Unit.Municipality);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(49, "\r\n                        ");

                builder.OpenElement(50, "div");
                builder.AddAttribute(51, "class", "flex items-center justify-between");
                builder.AddMarkupContent(52, "<span>Organizácia:</span>\r\n                            ");
                builder.OpenElement(53, "span");
                builder.AddAttribute(54, "class", "font-medium");
                builder.AddContent(55, _receipt.Receipt.Organization.Name);
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(56, "div");
                builder.AddAttribute(57, "class", "form__group");
                builder.OpenElement(58, "div");
                builder.AddAttribute(59, "class", "mb-2 flex items-center justify-between");
                builder.AddMarkupContent(60, "<span class=\"block text-sm font-medium text-slate-600 dark:text-white\">Položky</span>\r\n                        ");
                builder.OpenElement(61, "span");
                // The lambda only flips the flag; the automatic re-render after the callback swaps
                // the +/- text and the list's hide class.
                builder.AddAttribute(62, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _isItemsOpen = !_isItemsOpen; }));
                builder.AddAttribute(63, "class", "block rounded-md border bg-slate-200 px-2 text-lg font-medium text-slate-600 dark:text-white w-12 text-center");
                builder.AddContent(64, _isItemsOpen ? "-" : "+");
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(65, "\r\n                    ");

                builder.OpenElement(66, "div");
                // Items are always rendered and only hidden by CSS: closed gives "hide flex ...",
                // open gives a class string that starts with a space.
                builder.AddAttribute(67, "class", (_isItemsOpen ? "" : "hide") + " flex flex-col gap-2 rounded-lg border border-slate-300 bg-white p-2 text-sm text-slate-600");
                // No key is set, so the diff matches item rows by position.
                foreach (var item in _receipt.Receipt.Items)
                {
                    builder.OpenElement(68, "div");
                    builder.AddAttribute(69, "class", "flex items-center justify-between");
                    builder.OpenElement(70, "span");
                    builder.AddContent(71, item.Name);
                    builder.CloseElement();
                    builder.AddMarkupContent(72, "\r\n                                ");
                    builder.OpenElement(73, "span");
                    builder.AddAttribute(74, "class", "font-medium");
                    // A quantity of 1 renders as "1.00 ks".
                    builder.AddContent(75, item.Quantity.ToString("0.00"));
                    builder.AddContent(76, " ks");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(77, "div");
                builder.AddAttribute(78, "class", "form__group");
                builder.AddMarkupContent(79, "<label class=\"form__label\">Priložená fotka</label>");
                // Without a photo only the add button shows; with one, a thumbnail with a zoom
                // overlay plus retake and delete buttons show.
                if (string.IsNullOrEmpty(_model.Image))
                {
                    builder.OpenElement(80, "button");
                    builder.AddAttribute(81, "class", "button button__primary w-full");
                    builder.AddAttribute(82, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, TakePictureAsync));
                    builder.AddMarkupContent(83, "Pridať fotku");
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(84, "div");
                    builder.AddAttribute(85, "class", "flex items-center gap-2 rounded-lg border border-slate-300 bg-white p-2");

                    builder.OpenElement(86, "div");
                    builder.AddAttribute(87, "class", "relative max-h-24 w-40 max-w-40");
                    builder.OpenElement(88, "img");
                    // The stored base64 string is embedded as a data URI labelled png.
                    builder.AddAttribute(89, "src", "data:image/png;base64," + _model.Image);
                    builder.AddAttribute(90, "class", "max-h-24 w-full rounded-lg object-cover");
                    builder.AddAttribute(91, "alt");
                    builder.CloseElement();
                    builder.AddMarkupContent(92, "\r\n\r\n                                \r\n                                ");
                    builder.OpenElement(93, "div");
                    builder.AddAttribute(94, "class", "absolute inset-0 flex items-center justify-center");
                    // The overlay covers the whole thumbnail (absolute inset-0), so a click
                    // anywhere on the image opens the modal.
                    builder.AddAttribute(95, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenModal));
                    builder.AddMarkupContent(96, "<button class=\"rounded-full bg-white bg-opacity-70 p-2 hover:bg-opacity-90 transition\"><svg xmlns=\"http://www.w3.org/2000/svg\" fill=\"none\" viewBox=\"0 0 24 24\" stroke-width=\"1.5\" stroke=\"currentColor\" class=\"w-6 h-6 text-gray-800\"><path stroke-linecap=\"round\" stroke-linejoin=\"round\" d=\"M21 21l-4.35-4.35m-2.31-1.39a7.5 7.5 0 111.5-1.5l4.35 4.35zm-5.19-1.61a5.5 5.5 0 100-11 5.5 5.5 0 000 11z\"></path></svg></button>");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(97, "\r\n\r\n                            ");

                    builder.OpenElement(98, "div");
                    builder.AddAttribute(99, "class", "flex w-full flex-col justify-center gap-2");
                    builder.OpenElement(100, "button");
                    builder.AddAttribute(101, "class", "button button__primary w-full");
                    builder.AddAttribute(102, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, TakePictureAsync));
                    builder.AddMarkupContent(103, "Odfotiť znovu");
                    builder.CloseElement();
                    builder.AddMarkupContent(104, "\r\n                                ");
                    builder.OpenElement(105, "button");
                    builder.AddAttribute(106, "class", "button button__error w-full");
                    builder.AddAttribute(107, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteImage));
                    builder.AddMarkupContent(108, "Vymazať fotku");
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }
        builder.CloseElement();
        builder.AddMarkupContent(109, "\r\n    ");

        builder.OpenElement(110, "div");
        builder.AddAttribute(111, "class", "bottom-bar");
        builder.OpenElement(112, "button");
        builder.AddAttribute(113, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SendAsync));
        builder.AddAttribute(114, "class", "button button__light w-full disabled:opacity-80 disabled:bg-slate-600 disabled:text-white");
        builder.AddAttribute(115, "type", "reset");
        // Blazor omits a boolean attribute when its value is false, so the button is enabled only
        // once a non-empty receipt is loaded.
        builder.AddAttribute(116, "disabled", _receipt.IsEmpty);
        builder.AddMarkupContent(117, "Odoslať bloček");
        builder.CloseElement();
        builder.AddMarkupContent(118, "\r\n        ");
        builder.OpenElement(119, "button");
        builder.AddAttribute(120, "class", "button button__primary w-full");
        builder.AddAttribute(121, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DoScanAsync));
        builder.AddMarkupContent(122, "Naskenovať bloček");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.AddMarkupContent(123, "\r\n\r\n");

        // The modal is always in the markup; _hideModal only toggles its hidden attribute.
        builder.OpenElement(124, "div");
        builder.AddAttribute(125, "class", "modal");
        builder.AddAttribute(126, "hidden", _hideModal);
        builder.OpenElement(127, "div");
        builder.AddAttribute(128, "class", "modal__content");
        builder.OpenElement(129, "img");
        builder.AddAttribute(130, "class", "modal__img");
        // The src is built from _model.Image on every render, including while the modal is hidden
        // or the image is empty.
        builder.AddAttribute(131, "src", "data:image/png;base64," + _model.Image);
        builder.AddAttribute(132, "alt", "Image 1");
        builder.CloseElement();
        builder.AddMarkupContent(133, "\r\n        ");
        builder.OpenElement(134, "div");
        builder.AddAttribute(135, "class", "absolute bottom-0 gap-2 p-2 right-0 w-full flex text-xl text-slate-50 justify-between bg-slate-50 rounded-lg z-50");
        builder.OpenElement(136, "button");
        builder.AddAttribute(137, "class", "button button__error w-full");
        builder.AddAttribute(138, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteImage));
        builder.AddMarkupContent(139, "Vymazať");
        builder.CloseElement();
        builder.AddMarkupContent(140, "\r\n            ");
        builder.OpenElement(141, "button");
        builder.AddAttribute(142, "class", "button button__light w-full");
        builder.AddAttribute(143, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseModal));
        builder.AddMarkupContent(144, "Zatvoriť");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Returns without touching _success when either object is empty, so the button's disabled
    /// state is checked again here.
    /// </summary>
    public async Task SendAsync()
    {
        if (_model.IsEmpty || _receipt.IsEmpty)
        {
            return;
        }

        if (await _facade.SendAsync(_receipt, _model))
        {
            // Fresh instances clear the scanned code, the photo and the receipt together; the
            // green banner stays until the next scan clears it.
            _model = new();
            _receipt = new();
            _success = true;
        }
        else
        {
            // On failure the model and receipt are kept, so the user can press send again without
            // rescanning.
            _success = false;
        }
    }

    public async Task DoScanAsync()
    {
        // Clears any banner from a previous send before the scanner opens.
        _success = null;

        // A null popup result passes through ?. as null, and an empty array gives null from
        // FirstOrDefault; only the first decoded code is used.
        var barcode = (await GetScanResultsAsync())?.FirstOrDefault();
        if (barcode != default)
        {
            // Only the code is replaced; a photo already in _model stays attached to the new
            // receipt.
            _model.QRCode = barcode.Value;

            // The lookup result replaces _receipt even when it is empty, which makes the page show
            // the not-found hint.
            _receipt = await _client.FindReceiptAsync(barcode.Value);
        }
    }
    public async Task<ZXing.Net.Maui.BarcodeResult[]> GetScanResultsAsync()
    {
        // The popup is shown over Application.Current.MainPage and awaited until it closes; its
        // object result is cast straight to a barcode array.
        var popup = new QRScanner(true);
        var result = await Application.Current.MainPage.ShowPopupAsync(popup);

        return (ZXing.Net.Maui.BarcodeResult[])result;
    }

    private void OpenModal()
    {
        // The modal image comes from _model.Image, so opening it shows the current photo at full
        // size.
        _hideModal = false;
        StateHasChanged();
    }

    private void CloseModal()
    {
        _hideModal = true;
        StateHasChanged();
    }
    
    private async Task TakePictureAsync()
    {
        try
        {
            // Clearing first means a cancelled capture or an exception leaves no photo, and the
            // page falls back to the add button.
            _model.Image = string.Empty;

            var photo = await MediaPicker.Default.CapturePhotoAsync(new MediaPickerOptions
            {
                Title = "Odfoťte obrázok",
            });

            // A null photo leaves the image empty from the reset above.
            if (photo is not null)
            {
                // The transformer's base64 string becomes _model.Image, which both the thumbnail
                // and the modal embed.
                var resizedBase64Image = await _transformer.ResizeImageAndConvertToBase64Async(photo, 1500, 1500, false);

                _model.Image = resizedBase64Image;
            }
        }
        catch (Exception ex)
        {
            // Any exception is only written to the console; no banner is set and the image stays
            // empty.
            Console.WriteLine($"Error taking photo: {ex.Message}");
        }
    }

    /// <summary>
    /// Used by both the thumbnail's delete button and the modal's delete button; it also hides the
    /// modal so it does not stay open over an empty image, and the callback's automatic re-render
    /// applies both changes.
    /// </summary>
    private void DeleteImage()
    {
        _model.Image = string.Empty;
        _hideModal = true;
    }
}
