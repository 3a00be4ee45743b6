/*
 * Describes one bindable menu entry: label text, icon glyph and font, sizes and colours that raise
 * PropertyChanged when set, plus rules for when the entry shows. Visibility is not stored. It is
 * worked out on every read of IsVisible from ForceHide, ShowOnlyLogged and the login state
 * reported by the injected IAuthService. The result therefore follows the current session whenever
 * a binding re-reads it.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Annotations;
using Xamarin.Forms;

namespace FENLEVIA.App.Models
{
    public class Menu : INotifyPropertyChanged
    {
        /// <summary>
        /// IsAuthenticated is queried on each IsVisible read, but only while the item is
        /// logged-only and not forced hidden. A null service fails only on that path.
        /// </summary>
        private readonly IAuthService _authService;
        private readonly IFuncionarioService _funcionarioService;
        private readonly string _permission;

        private string _text;
        private double _textFontSize;
        private string _imageText;
        private string _imageFont;
        private double _imageFontSize;
        private Color _textColor;
        private Color _textColorLogged;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This is a public delegate field, not an event, so outside code may assign, replace or
        /// invoke it directly. This class never invokes it.
        /// </summary>
        public System.EventHandler OnTapped;

        private bool _showOnlyLogged;
        private bool _isVisible;
        private bool _forceHide;
        private int _heightRequest;
        private bool _hasPermission;

        /// <summary>
        /// hasPermission defaults to true and goes through the setter. No handler can be attached
        /// yet, so that first notification reaches no one.
        /// </summary>
        public Menu(IAuthService authService, bool hasPermission = true) {
            _authService = authService;
            HasPermission = hasPermission;
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string Text {
            get { return _text; }
            set {
                _text = value;
                OnPropertyChanged();
            }
        }

        public double TextFontSize {
            get { return _textFontSize; }
            set {
                _textFontSize = value;
                OnPropertyChanged();
            }
        }

        public string ImageText {
            get { return _imageText; }
            set {
                _imageText = value;
                OnPropertyChanged();
            }
        }

        public string ImageFont {
            get { return _imageFont; }
            set {
                _imageFont = value;
                OnPropertyChanged();
            }
        }

        public double ImageFontSize {
            get { return _imageFontSize; }
            set {
                _imageFontSize = value;
                OnPropertyChanged();
            }
        }

        public Color TextColor {
            get { return _textColor; }
            set {
                _textColor = value;
                OnPropertyChanged();
            }
        }

        public Color TextColorLogged {
            get { return _textColorLogged; }
            set {
                _textColorLogged = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Mostra a opção do Menu apenas se o usuário está logado
        /// </summary>
        public bool ShowOnlyLogged {
            get { return _showOnlyLogged; }
            set {
                _showOnlyLogged = value;
                // Turning the restriction off also resets HeightRequest to 0, whose notification
                // fires before ShowOnlyLogged's. Turning it on leaves the height alone.
                if (!_showOnlyLogged) {
                    HeightRequest = 0;
                }
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Encapsula a lógica para velar o acesso ao item apenas
        /// para usuários logados.
        /// </summary>
        public bool IsVisible {
            // ForceHide overrides everything. Otherwise an unrestricted item shows, and a
            // logged-only one shows only while authenticated. Example: ForceHide false,
            // ShowOnlyLogged true and IsAuthenticated false gives false; the same with
            // IsAuthenticated true gives true.
            get { return !_forceHide && (!_showOnlyLogged || _authService.IsAuthenticated); }
            set { _isVisible = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Força o item de menu a esconder, mesmo que ele não seja possua
        /// nenhuma restrição que impeça que ele seja exibido.
        /// </summary>
        public bool ForceHide {
            get { return _forceHide; }
            set {
                // IsVisible reads this flag on its next evaluation. Clearing it does not by itself
                // show an item that is logged-only while signed out.
                _forceHide = value;
                OnPropertyChanged();
            }
        }

        public int HeightRequest {
            get { return _heightRequest; }
            set {
                _heightRequest = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Prop que guarda a relação de header que não tem página com
        /// uma permissão de exebição.
        /// </summary>
        public bool HasPermission {
            get { return _hasPermission; }
            set {
                _hasPermission = value;
                OnPropertyChanged();
            }
        }
    }
}
