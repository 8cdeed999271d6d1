/*
 * Plays video inside a Vuplex CanvasWebViewPrefab by filling one of three inline HTML player pages
 * (live TV, movie, series episode) with the stream URL, title, resume fraction and localized
 * exit-dialog texts, then loading it with LoadHtml. The caller sets the write-only public
 * properties, above all one mode flag plus videoURL or the episode list and index, before this
 * component is enabled. OnEnable starts the Initi coroutine, which waits for the web view and
 * picks the template from the first mode flag that is true. The page answers only through
 * window.vuplex.postMessage strings, which OnMessageReceived matches to go back to the detail
 * screen, react to a movie ending or step to the next episode. For series, PlayNext turns the
 * current episode into videoURL and videoNAME, and Button_NextAndPerviousEpisode moves the index
 * and reruns Initi to swap the page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Vuplex.WebView;

/// <summary>
/// The mode flags are tested in the order live TV, movie, series, both when the page is built and
/// when "exit" is handled. If more than one flag is set, the earlier one wins in both places, so
/// the back target always matches the page that was loaded.
/// </summary>
public class WebPlayer : MonoBehaviour
{
    /// <summary>
    /// The web view that shows the player page. Initi activates its GameObject, the episode switch
    /// deactivates it just before rerunning Initi, and the "exit" message destroys it.
    /// </summary>
    [SerializeField] private CanvasWebViewPrefab webglWebView;


    #region PopupChoice
    /// <summary>
    /// The three mode flags can only be set from outside because their getters are private. Initi
    /// and OnMessageReceived read them as an if / else-if chain, so exactly one branch runs, or
    /// none at all when every flag is false.
    /// </summary>
    public bool isLiveTv { private get; set; }
    public bool isMovie { private get; set; }
    public bool isSeries { private get; set; }
    #endregion



    #region Common
    /// <summary>
    /// Stream address that goes into {{VIDEO_URL}}. Initi rewrites a live TV address ending in .ts
    /// to .m3u8 in place, and PlayNext overwrites it from the current episode before a series page
    /// is built.
    /// </summary>
    public string videoURL { private get; set; } = string.Empty;
    /// <summary>
    /// Title that goes into {{VIDEO_NAME}}, shown only by the movie and series pages. PlayNext
    /// replaces it with the episode title.
    /// </summary>
    public string videoNAME { private get; set; } = string.Empty;
    /// <summary>
    /// Inserted unquoted into the page as the JavaScript number resumeTime. On "Continue Watching"
    /// the page multiplies it by the duration, so it is a fraction of the video: "0.25" on a
    /// 3600-second video resumes at 900 s. Null or empty is written as "0", and any value that is
    /// not above zero skips the resume popup.
    /// </summary>
    public string recentTIME { private get; set; } = string.Empty;
    public string channelLogo { private get; set; } = string.Empty;

    public string nowProgram { private get; set; } = string.Empty;
    public string nowTime { private get; set; } = string.Empty;
    public string nextProgram { private get; set; } = string.Empty;
    public string nextTime { private get; set; } = string.Empty;
    #endregion


    #region Series
    /// <summary>
    /// Index into playSeriesEpisodes that PlayNext reads. It must be in range before a series page
    /// is built. Button_NextAndPerviousEpisode changes it only after checking the new value against
    /// both ends of the list.
    /// </summary>
    public int currentVideoIndex { private get; set; }
    /// <summary>
    /// Episodes of the open series, in playback order. The list is read by index only, and its
    /// Count is the upper bound for episode stepping.
    /// </summary>
    public List<EpisodeDataClass> playSeriesEpisodes { private get; set; } = new List<EpisodeDataClass>();
    #endregion


#region HTMLTemplete
    /// <summary>
    /// Live TV page: a video.js player with its own controls and autoplay, a back button that opens
    /// a confirm popup, and an Exit button that disposes the player and posts "exit". {{VIDEO_URL}}
    /// sits inside a single-quoted JavaScript string and the exit texts inside backtick strings,
    /// which is why Initi escapes every value with JsStringContent. A URL ending in .m3u8 plays
    /// through hls.js when the browser supports it; anything else is given to video.js as MP4. The
    /// back-button row fades out 5000 ms after the last mouse move or touch. VuplexPolyfill
    /// installs a window.vuplex only when none exists and relays postMessage to the parent window.
    /// </summary>
    readonly string LiveTvHtmlTemplate = @"
<!DOCTYPE html>
<html>
<head>
    <meta charset='UTF-8'>
    <title>LiveTvPlayer</title>
    <link href='https://vjs.zencdn.net/8.20.0/video-js.css' rel='stylesheet' />
    <style>
        html,
        body {
            margin: 0;
            padding: 0;
            background-color: black;
            height: 100% !important;
            width: 100% !important;
            overflow: hidden;
        }

        #videoContainer {
            position: relative;
            height: 100% !important;
            width: 100% !important;
        }

        .video-js {
            height: 100% !important;
            width: 100% !important;
        }

        .vjs-picture-in-picture-control {
            display: none !important;
        }

        #backButton {
            position: absolute;
            top: 28px;
            left: 20px;
            z-index: 1000;
            cursor: pointer;
            background: none;
            border: none;
            font-size: 32px;
            color: white;
            transition: opacity 0.3s;
            display: flex;
            align-items: center;
            justify-content: center;
        }

            #backButton:hover {
                opacity: 0.7;
            }

        .confirm-popup {
            position: absolute;
            top: 50%;
            left: 50%;
            transform: translate(-50%, -50%);
            display: none;
            z-index: 1000;
        }

        .exit-popup {
            display: flex;
            width: 780px;
            height: 435px;
            border-radius: 50px;
            background: linear-gradient(135deg, #2b1b47, #3b255f);
            border: 3px solid #DB4827;
            overflow: hidden;
            box-shadow: 0 0 40px rgba(0, 0, 0, 0.8);
            font-family: Arial, sans-serif;
        }

        .exit-strip {
            width: 110px;
            background: linear-gradient(180deg, #14001f, #110529);
            display: flex;
            align-items: center;
            justify-content: center;
        }

            .exit-strip span {
                transform: rotate(-90deg);
                color: white;
                font-weight: bold;
                letter-spacing: 2px;
                font-size: 40px;
            }

        .exit-content {
            flex: 1;
            padding: 35px;
            display: flex;
            flex-direction: column;
            justify-content: space-between;
        }

        .exit-text {
            color: white;
            font-size: 35px;
            text-align: center;
            line-height: 1.4;
            padding-top: 80px;
        }

        .exit-buttons {
            display: flex;
            justify-content: center;
            gap: 40px;
        }

            .exit-buttons button {
                min-width: 280px;
                padding: 15px 0;
                font-size: 30px;
                border-radius: 10px;
                border: none;
                cursor: pointer;
                transition: transform 0.15s, opacity 0.15s;
            }

                .exit-buttons button:active {
                    transform: scale(0.95);
                }

        .btn-cancel {
            background: #452E68;
            color: white;
        }

        .btn-exit {
            background: #DB4827;
            color: white;
        }

    </style>
</head>

<body>
    <div id='videoContainer'>
        <video id='my-video' class='video-js vjs-default-skin' controls preload='auto' disablepictureinpicture controlslist='nodownload nofullscreen noremoteplayback' autoplay></video>

        <div id='TopControls'>
            <button id='backButton' title='Back'>
                <svg width='30' height='30' viewBox='0 0 30 30' fill='none' stroke='currentColor' stroke-width='2.5'
                     stroke-linecap='round' stroke-linejoin='round'>
                    <polyline points='15 18 9 12 15 6'></polyline>
                </svg>
            </button>
        </div>

        <div class='confirm-popup' id='confirmPopup'>
            <div class='exit-popup'>
                <div class='exit-strip'>
                    <span>EXIT</span>
                </div>

                <div class='exit-content'>
                    <div class='exit-text'>
                        Are you sure you want to exit this player?
                    </div>

                    <div class='exit-buttons'>
                        <button class='btn-cancel' onclick='confirmExit(false)'>Cancel</button>
                        <button class='btn-exit' onclick='confirmExit(true)'>Exit</button>
                    </div>
                </div>
            </div>
        </div>

    </div>

    <script src='https://vjs.zencdn.net/8.20.0/video.min.js'></script>
    <script src='https://cdn.jsdelivr.net/npm/hls.js@latest'></script>

    <script>
        class VuplexPolyfill {
            constructor() {
                this._listeners = {};
                window.addEventListener('message', this._handleWindowMessage.bind(this));
            }
            addEventListener(eventName, listener) {
                if (!this._listeners[eventName]) { this._listeners[eventName] = []; }
                if (this._listeners[eventName].indexOf(listener) === -1) { this._listeners[eventName].push(listener); }
            }
            removeEventListener(eventName, listener) {
                if (!this._listeners[eventName]) return;
                const index = this._listeners[eventName].indexOf(listener);
                if (index !== -1) { this._listeners[eventName].splice(index, 1); }
            }
            postMessage(message) {
                const messageString = typeof message === 'string' ? message : JSON.stringify(message);
                parent.postMessage({ type: 'vuplex.postMessage', message: messageString }, '*');
            }
            _emit(eventName, ...args) {
                if (!this._listeners[eventName]) return;
                for (const listener of this._listeners[eventName]) {
                    try { listener(...args); }
                    catch (error) { console.error(`An error occurred while invoking the ${eventName} event handler.`, error); }
                }
            }
            _handleWindowMessage(event) {
                if (event.data && event.data.type === 'vuplex.postMessage') {
                    const value = event.data.message;
                    const vuplexMessageEvent = new Event('vuplexmessage');
                    vuplexMessageEvent.value = value;
                    vuplexMessageEvent.data = value;
                    window.dispatchEvent(vuplexMessageEvent);
                    this._emit('message', { value, data: value });
                }
            }
        }
        if (!window.vuplex) { window.vuplex = new VuplexPolyfill(); }

        const videoURL = '{{VIDEO_URL}}';

        document.querySelector('.exit-strip span').innerText = `{{EXIT_TITLE}}`;
        document.querySelector('.exit-text').innerText = `{{EXIT_MESSAGE}}`;
        document.querySelector('.btn-cancel').innerText = `{{CANCEL_TXT}}`;
        document.querySelector('.btn-exit').innerText = `{{EXIT_TXT}}`;


        const player = videojs('my-video', {
            controls: true,
            autoplay: true,
            preload: 'auto',
            fill: true,
            pictureInPictureToggle: false
        });

        if (videoURL.endsWith('.m3u8') && Hls.isSupported()) {
            const hls = new Hls();
            hls.loadSource(videoURL);
            hls.attachMedia(player.tech().el_);
            player.src({ src: videoURL, type: 'application/x-mpegURL' });
            hls.on(Hls.Events.MANIFEST_PARSED, function () {
                //player.play();
            });
        } else {
            player.src({ src: videoURL, type: 'video/mp4' });
        }



        //BackButton-ConfirmPopup
        document.getElementById('backButton').onclick = () => {
            document.getElementById('confirmPopup').style.display = 'block';
        };
        function confirmExit(confirm) {
            if (confirm) {
                player.pause();
                player.dispose();
                if (window.vuplex) window.vuplex.postMessage('exit');
            } else {
                document.getElementById('confirmPopup').style.display = 'none';
            }
        }

        //Control-Hide
        let controlsTimeout;
        const showControlsTemporarily = () => {
            document.getElementById('TopControls').style.opacity = 1;
            if (controlsTimeout) clearTimeout(controlsTimeout);
            controlsTimeout = setTimeout(() => {
                document.getElementById('TopControls').style.opacity = 0;
            }, 5000);
        };
        player.on('mousemove', showControlsTemporarily);
        player.on('touchstart', showControlsTemporarily);
        showControlsTemporarily();

    </script>
</body>
</html>";


    /// <summary>
    /// Movie page with custom controls in place of video.js's own: a play/pause image button, ±30 s
    /// skip on buttons and arrow keys, and a seek bar with an hh:mm:ss clock driven by timeupdate.
    /// Image paths begin with HOSTURL_, which Initi replaces. A {{RECENTTIME}} above 0 pauses the
    /// player once ready and opens the resume popup. While the video plays, the page posts
    /// "sendRecentWatchData|fraction/remaintime=hh:mm:ss/currtime=hh:mm:ss" every 5000 ms; at 900 s
    /// of 3600 s that reads "…|0.250000000/remaintime=00:45:00/currtime=00:15:00". When the video
    /// ends, the page disposes the player and posts "EndReach".
    /// </summary>
    readonly string MovieHtmlTemplate = @"
<!DOCTYPE html>
<html>
<head>
    <meta charset='UTF-8'>
    <title>MoviePlayer</title>
    <link href='https://vjs.zencdn.net/8.20.0/video-js.css' rel='stylesheet' />
    <style>
        html, body {
            margin: 0;
            padding: 0;
            background-color: black;
            height: 100% !important;
            width: 100% !important;
        }

        #videoContainer {
            position: relative;
            height: 100% !important;
            width: 100% !important;
        }

        .video-js {
            height: 100% !important;
            width: 100% !important;
        }

        #backButton {
            position: absolute;
            top: 28px;
            left: 20px;
            z-index: 1000;
            cursor: pointer;
            background: none;
            border: none;
            font-size: 32px;
            color: white;
            transition: opacity 0.3s;
            display: flex;
            align-items: center;
            justify-content: center;
        }

            #backButton:hover {
                opacity: 0.7;
            }

        #videoTitle {
            position: absolute;
            top: 30px;
            left: 90px;
            color: white;
            font-family: Arial, sans-serif;
            font-size: 18px;
            z-index: 10;
        }

        #customControls {
            position: absolute;
            bottom: 0;
            left: 0;
            right: 0;
            display: flex;
            background: linear-gradient(to top, rgba(0, 0, 0, 0.9) 0%, rgba(0, 0, 0, 0.5) 50%, transparent 100%);
            padding: 20px 40px 30px;
            z-index: 1001;
            flex-direction: column;
            gap: 15px;
            transition: opacity 0.5s ease;
        }

        .controls-main-row {
            display: flex;
            align-items: center;
            justify-content: space-between;
            position: relative;
        }

        .controls-left {
            display: flex;
            align-items: center;
            min-width: 150px;
        }

        .controls-center {
            display: flex;
            align-items: center;
            gap: 40px;
        }

        .controls-right {
            display: flex;
            align-items: center;
            gap: 20px;
            min-width: 150px;
            justify-content: flex-end;
        }

        .control-btn {
            background-size: contain;
            background-repeat: no-repeat;
            background-position: center;
            cursor: pointer;
            border: none;
            background-color: transparent;
            color: white;
            display: flex;
            align-items: center;
            justify-content: center;
            transition: transform 0.2s;
        }

            .control-btn:active {
                transform: scale(0.9);
            }


        #playPauseButton {
            width: 70px;
            height: 70px;
            border-radius: 50%;
            border: 2px solid rgba(255, 255, 255, 0.6);
            background-image: url('HOSTURL_StreamingAssets/WebViewAssets/PauseButton.png');
            background-color: rgba(255, 255, 255, 0.15);
            font-size: 30px;
        }

        #rewButton,
        #ffButton {
            width: 40px;
            height: 40px;
        }

        .icon-btn {
            font-size: 24px;
            opacity: 0.8;
        }

            .icon-btn:hover {
                opacity: 1;
            }

        .time-display {
            color: white;
            font-size: 18px;
            font-weight: 400;
            text-shadow: 0 1px 3px rgba(0, 0, 0, 0.5);
        }

        .seek-container {
            width: 100%;
            padding: 0 4px;
        }
	
	    #seekBar {
	      flex-grow: 1;
	      width: 100%;
	    }

        .confirm-popup {
            position: absolute;
            top: 50%;
            left: 50%;
            transform: translate(-50%, -50%);
            display: none;
            z-index: 1000;
        }

        .exit-popup {
            display: flex;
            width: 780px;
            height: 435px;
            border-radius: 50px;
            background: linear-gradient(135deg, #2b1b47, #3b255f);
            border: 3px solid #DB4827;
            overflow: hidden;
            box-shadow: 0 0 40px rgba(0, 0, 0, 0.8);
            font-family: Arial, sans-serif;
        }

        .exit-strip {
            width: 110px;
            background: linear-gradient(180deg, #14001f, #110529);
            display: flex;
            align-items: center;
            justify-content: center;
        }

            .exit-strip span {
                transform: rotate(-90deg);
                color: white;
                font-weight: bold;
                letter-spacing: 2px;
                font-size: 40px;
            }

        .exit-content {
            flex: 1;
            padding: 35px;
            display: flex;
            flex-direction: column;
            justify-content: space-between;
        }

        .exit-text {
            color: white;
            font-size: 35px;
            text-align: center;
            line-height: 1.4;
            padding-top: 80px;
        }

        .exit-buttons {
            display: flex;
            justify-content: center;
            gap: 40px;
        }

            .exit-buttons button {
                min-width: 280px;
                padding: 15px 0;
                font-size: 30px;
                border-radius: 10px;
                border: none;
                cursor: pointer;
                transition: transform 0.15s, opacity 0.15s;
            }

                .exit-buttons button:active {
                    transform: scale(0.95);
                }

        .btn-cancel {
            background: #452E68;
            color: white;
        }

        .btn-exit {
            background: #DB4827;
            color: white;
        }

    </style>
</head>
<body>
       <div id='videoContainer'>
        <video id='my-video' class='video-js' preload='auto' playsinline></video>

        <div id='TopControls'>
            <button id='backButton' title='Back'>
                <svg width='30' height='30' viewBox='0 0 30 30' fill='none' stroke='currentColor' stroke-width='2.5'
                     stroke-linecap='round' stroke-linejoin='round'>
                    <polyline points='15 18 9 12 15 6'></polyline>
                </svg>
            </button>
            <span id='videoTitle'></span>
        </div>

        <div id='customControls'>
            <div class='controls-main-row'>

                <div class='controls-left'>
                    <div class='time-display'>
                        <span id='timeDisplay1'>00:00:00</span> / <span id='timeDisplay2'>00:00:00</span>
                    </div>
                </div>

                <div class='controls-center'>
                    <button id='rewButton' class='control-btn' title='Rewind 30s'>
                        <svg width='32' height='32' viewBox='0 0 24 24' fill='currentColor'>
                            <path d='M11 18V6l-8.5 6 8.5 6zm.5-6l8.5 6V6l-8.5 6z' />
                        </svg>
                    </button>

                    <button id='playPauseButton' class='control-btn' title='Play/Pause'></button>

                    <button id='ffButton' class='control-btn' title='Forward 30s'>
                        <svg width='32' height='32' viewBox='0 0 24 24' fill='currentColor'>
                            <path d='M4 18l8.5-6L4 6v12zm9-12v12l8.5-6L13 6z' />
                        </svg>
                    </button>
                </div>

                <div class='controls-right'> </div>
            </div>

            <div class='seek-container'>
                <input type='range' id='seekBar' min='0' max='100' value='0'>
            </div>
        </div>

        <div class='confirm-popup' id='confirmPopup'>
            <div class='exit-popup'>
                <div class='exit-strip'>
                    <span>EXIT</span>
                </div>

                <div class='exit-content'>
                    <div class='exit-text'>
                        Are you sure you want to exit this player?
                    </div>

                    <div class='exit-buttons'>
                        <button class='btn-cancel' onclick='confirmExit(false)'>Cancel</button>
                        <button class='btn-exit' onclick='confirmExit(true)'>Exit</button>
                    </div>
                </div>
            </div>
        </div>

        <div id='resumePopup' class='confirm-popup' style='display: none; width: 470px;'>
            <div class='popup-header'>Alert</div>
            <div class='popup-body'>Would you like to continue watching this movie or start it over from the beginning?</div>
            <div class='popup-buttons'>
                <button class='confirm-btn' onclick='resumeChoice(false)'>Start Over</button>
                <button class='confirm-btn' onclick='resumeChoice(true)'>Continue Watching</button>
            </div>
        </div>

    </div>

    <script src='https://vjs.zencdn.net/8.20.0/video.min.js'></script>
    <script src='https://cdn.jsdelivr.net/npm/hls.js@latest'></script>


    <script>
        class VuplexPolyfill {
            constructor() {
                this._listeners = {};
                window.addEventListener('message', this._handleWindowMessage.bind(this));
            }
            addEventListener(eventName, listener) {
                if (!this._listeners[eventName]) { this._listeners[eventName] = []; }
                if (this._listeners[eventName].indexOf(listener) === -1) { this._listeners[eventName].push(listener); }
            }
            removeEventListener(eventName, listener) {
                if (!this._listeners[eventName]) return;
                const index = this._listeners[eventName].indexOf(listener);
                if (index !== -1) { this._listeners[eventName].splice(index, 1); }
            }
            postMessage(message) {
                const messageString = typeof message === 'string' ? message : JSON.stringify(message);
                parent.postMessage({ type: 'vuplex.postMessage', message: messageString }, '*');
            }
            _emit(eventName, ...args) {
                if (!this._listeners[eventName]) return;
                for (const listener of this._listeners[eventName]) {
                    try { listener(...args); }
                    catch (error) { console.error(`An error occurred while invoking the ${eventName} event handler.`, error); }
                }
            }
            _handleWindowMessage(event) {
                if (event.data && event.data.type === 'vuplex.postMessage') {
                    const value = event.data.message;
                    const vuplexMessageEvent = new Event('vuplexmessage');
                    vuplexMessageEvent.value = value;
                    vuplexMessageEvent.data = value;
                    window.dispatchEvent(vuplexMessageEvent);
                    this._emit('message', { value, data: value });
                }
            }
        }
        if (!window.vuplex) { window.vuplex = new VuplexPolyfill(); }

        const videoURL = '{{VIDEO_URL}}';
        document.getElementById('videoTitle').innerText = `{{VIDEO_NAME}}`;

        document.querySelector('.exit-strip span').innerText = `{{EXIT_TITLE}}`;
        document.querySelector('.exit-text').innerText = `{{EXIT_MESSAGE}}`;
        document.querySelector('.btn-cancel').innerText = `{{CANCEL_TXT}}`;
        document.querySelector('.btn-exit').innerText = `{{EXIT_TXT}}`;

        const player = videojs('my-video', {
            controls: false,
            autoplay: false,
            preload: 'auto',
            muted: false
        });

        const playPauseButton = document.getElementById('playPauseButton');
        const rewButton = document.getElementById('rewButton');
        const ffButton = document.getElementById('ffButton');
        const seekBar = document.getElementById('seekBar');
        const timeDisplay1 = document.getElementById('timeDisplay1');
        const timeDisplay2 = document.getElementById('timeDisplay2');


        if (videoURL.endsWith('.m3u8') && Hls.isSupported()) {
            const hls = new Hls();
            hls.loadSource(videoURL);
            hls.attachMedia(player.tech().el_);
            player.src({ src: videoURL, type: 'application/x-mpegURL' });
            hls.on(Hls.Events.MANIFEST_PARSED, function () {
                //player.play();
            });
        } else {
            player.src({ src: videoURL, type: 'video/mp4' });
        }


        //Switch Tab Logic
        let wasPlayingBeforeHide = false;
        let lastTimeBeforeHide = 0;
        document.addEventListener('visibilitychange', () => {
            if (document.hidden) {
                wasPlayingBeforeHide = !player.paused();
                lastTimeBeforeHide = player.currentTime();
            } else {
                // Tab became visible again → recover pipeline
                player.pause();

                const src = player.currentSource();

                player.reset();
                player.src(src);

                player.ready(() => {
                    if (!isNaN(lastTimeBeforeHide)) {
                        player.currentTime(lastTimeBeforeHide);
                    }

                    if (wasPlayingBeforeHide) {
                        player.play().catch(() => { });
                    }
                });
            }
        });



        //BackButton-ConfirmPopup
        document.getElementById('backButton').onclick = () => {
            document.getElementById('confirmPopup').style.display = 'block';
        };
        function confirmExit(confirm) {
            if (confirm) {
                player.pause();
                player.dispose();
                if (window.vuplex) window.vuplex.postMessage('exit');
            } else {
                document.getElementById('confirmPopup').style.display = 'none';
            }
        }



        //Play-Pause
        playPauseButton.addEventListener('click', () => {
            player[player.paused() ? 'play' : 'pause']();
        });
        const updatePlayPauseIcon = () => {
            document.getElementById('confirmPopup').style.display = 'none';
            playPauseButton.style.backgroundImage = player.paused() ? ""url('HOSTURL_StreamingAssets/WebViewAssets/PlayButton.png')"" : ""url('HOSTURL_StreamingAssets/WebViewAssets/PauseButton.png')"";
        };
        player.on('play', updatePlayPauseIcon);
        player.on('pause', updatePlayPauseIcon);
        updatePlayPauseIcon();



        //FF-Rew
        rewButton.addEventListener('click', () => {
            rewindVideo();
        });
        ffButton.addEventListener('click', () => {
            forwardVideo();
        });



        //Backword-Forword On Keyboard arrow
        document.addEventListener('keydown', (e) => {
        switch (e.key)
        {
          case 'ArrowLeft':
            rewindVideo();
            e.preventDefault();
            break;
          case 'ArrowRight':
            forwardVideo();
            e.preventDefault();
            break;
        }});
        function rewindVideo()
        {
            player.currentTime(Math.max(player.currentTime() - 30, 0));
        }
        function forwardVideo()
        {
            player.currentTime(Math.min(player.currentTime() + 30, player.duration()));
        }



        //SeekBar
        seekBar.addEventListener('mousedown', () => { player.pause(); });
        seekBar.addEventListener('touchstart', () => { player.pause(); });
        
        seekBar.addEventListener('input', () => {
            document.getElementById('confirmPopup').style.display = 'none';
        });
        
        seekBar.addEventListener('change', () => {
            const newTime = Number(seekBar.value);
            if (!isNaN(newTime) && isFinite(newTime)) {
                player.currentTime(newTime);
            }
                player.play();
        });



        //Time
        player.on('timeupdate', () => {
            const current = player.currentTime();
            const duration = player.duration();
            seekBar.value = current;
            seekBar.max = duration;
            timeDisplay1.textContent = `${formatTime(current)}`;
            timeDisplay2.textContent = `${formatTime(duration)}`;
        });
        const formatTime = (time) => {
            const h = Math.floor(time / 3600).toString().padStart(2, '0');
            const m = Math.floor((time % 3600) / 60).toString().padStart(2, '0');
            const s = Math.floor(time % 60).toString().padStart(2, '0');
            return `${h}:${m}:${s}`;
        };



        //SendRecentWatchData
        let intervalId = null;
        function sendPlaybackData() {
            const duraTime = player.duration();
            const currTime = player.currentTime();
            const bufferedEnd = player.bufferedEnd ? player.bufferedEnd() : currTime;

            if (!player.paused() && !player.seeking() && bufferedEnd >= currTime) {
                const position = currTime / duraTime;
                const remaining = duraTime - currTime;

                const output = `sendRecentWatchData|${position.toFixed(9)}/remaintime=${formatTime(remaining)}/currtime=${formatTime(currTime)}`;
                //console.log(output);
                if (window.vuplex) window.vuplex.postMessage(output);
            }
        }
        player.on('play', () => {
            if (!intervalId) {
                intervalId = setInterval(sendPlaybackData, 5000);
            }
        });
        function stopSendingData() {
            if (intervalId) {
                clearInterval(intervalId);
                intervalId = null;
            }
        }
        player.on('pause', stopSendingData);
        player.on('ended', stopSendingData);
        player.on('dispose', stopSendingData);



        //ResumePlay Popup
        let resumeTime = {{RECENTTIME}};
        player.ready(() => {
            if (resumeTime > 0) {
                player.pause();
                document.getElementById('resumePopup').style.display = 'block';
            }
        });
        function resumeChoice(continueWatching) {
            document.getElementById('resumePopup').style.display = 'none';
            if (continueWatching && resumeTime > 0) {
                player.one('loadedmetadata', () => {
                    const dura = player.duration();
                    const resumeTimeInSeconds = dura * resumeTime;
                    if (!isNaN(resumeTimeInSeconds) && isFinite(resumeTimeInSeconds)) {
                        player.currentTime(resumeTimeInSeconds);
                    }
                    player.play();
                });
            } else {
                player.currentTime(0);
                player.play();
            }
        }



        //VideoEnd
        player.on('ended', () => {
            player.pause();
            player.dispose();
            if (window.vuplex) window.vuplex.postMessage('EndReach');
        });



        //FullScreenOnDoubleClick
        player.el().addEventListener('dblclick', function () {
            if (document.fullscreenElement) {
                document.exitFullscreen();
            } else {
                document.documentElement.requestFullscreen().then(() => { player.trigger('resize'); });
            }
        });




        //Control-Hide
        let controlsTimeout;
        const showControlsTemporarily = () => {
            document.getElementById('customControls').style.opacity = 1;
            document.getElementById('TopControls').style.opacity = 1;
            if (controlsTimeout) clearTimeout(controlsTimeout);
            controlsTimeout = setTimeout(() => {
                document.getElementById('customControls').style.opacity = 0;
                document.getElementById('TopControls').style.opacity = 0;
            }, 5000);
        };
        player.on('mousemove', showControlsTemporarily);
        player.on('touchstart', showControlsTemporarily);
        showControlsTemporarily();

    </script>
</body>
</html>";



    /// <summary>
    /// Same as the movie template, plus a Next button that sends "NextEpisode". The player here
    /// starts with autoplay on.
    /// </summary>
    readonly string SeriesHtmlTemplate = @"
<!DOCTYPE html>
<html>
<head>
    <meta charset='UTF-8'>
    <title>MoviePlayer</title>
    <link href='https://vjs.zencdn.net/8.20.0/video-js.css' rel='stylesheet' />
    <style>
        html, body {
            margin: 0;
            padding: 0;
            background-color: black;
            height: 100% !important;
            width: 100% !important;
        }

        #videoContainer {
            position: relative;
            height: 100% !important;
            width: 100% !important;
        }

        .video-js {
            height: 100% !important;
            width: 100% !important;
        }

        #backButton {
            position: absolute;
            top: 28px;
            left: 20px;
            z-index: 1000;
            cursor: pointer;
            background: none;
            border: none;
            font-size: 32px;
            color: white;
            transition: opacity 0.3s;
            display: flex;
            align-items: center;
            justify-content: center;
        }

            #backButton:hover {
                opacity: 0.7;
            }

        #videoTitle {
            position: absolute;
            top: 30px;
            left: 90px;
            color: white;
            font-family: Arial, sans-serif;
            font-size: 18px;
            z-index: 10;
        }

        #customControls {
            position: absolute;
            bottom: 0;
            left: 0;
            right: 0;
            display: flex;
            background: linear-gradient(to top, rgba(0, 0, 0, 0.9) 0%, rgba(0, 0, 0, 0.5) 50%, transparent 100%);
            padding: 20px 40px 30px;
            z-index: 1001;
            flex-direction: column;
            gap: 15px;
            transition: opacity 0.5s ease;
        }

        .controls-main-row {
            display: flex;
            align-items: center;
            justify-content: space-between;
            position: relative;
        }

        .controls-left {
            display: flex;
            align-items: center;
            min-width: 150px;
        }

        .controls-center {
            display: flex;
            align-items: center;
            gap: 40px;
        }

        .controls-right {
            display: flex;
            align-items: center;
            gap: 20px;
            min-width: 150px;
            justify-content: flex-end;
        }

        .control-btn {
            background-size: contain;
            background-repeat: no-repeat;
            background-position: center;
            cursor: pointer;
            border: none;
            background-color: transparent;
            color: white;
            display: flex;
            align-items: center;
            justify-content: center;
            transition: transform 0.2s;
        }

            .control-btn:active {
                transform: scale(0.9);
            }


        #playPauseButton {
            width: 70px;
            height: 70px;
            border-radius: 50%;
            border: 2px solid rgba(255, 255, 255, 0.6);
            background-image: url('HOSTURL_StreamingAssets/WebViewAssets/PauseButton.png');
            background-color: rgba(255, 255, 255, 0.15);
            font-size: 30px;
        }

        #rewButton,
        #ffButton {
            width: 40px;
            height: 40px;
        }

        .icon-btn {
            font-size: 24px;
            opacity: 0.8;
        }

            .icon-btn:hover {
                opacity: 1;
            }

        .time-display {
            color: white;
            font-size: 18px;
            font-weight: 400;
            text-shadow: 0 1px 3px rgba(0, 0, 0, 0.5);
        }

        .seek-container {
            width: 100%;
            padding: 0 4px;
        }
	
	    #seekBar {
	      flex-grow: 1;
	      width: 100%;
	    }


        .confirm-popup {
            position: absolute;
            top: 50%;
            left: 50%;
            transform: translate(-50%, -50%);
            display: none;
            z-index: 1000;
        }

        .exit-popup {
            display: flex;
            width: 780px;
            height: 435px;
            border-radius: 50px;
            background: linear-gradient(135deg, #2b1b47, #3b255f);
            border: 3px solid #DB4827;
            overflow: hidden;
            box-shadow: 0 0 40px rgba(0, 0, 0, 0.8);
            font-family: Arial, sans-serif;
        }

        .exit-strip {
            width: 110px;
            background: linear-gradient(180deg, #14001f, #110529);
            display: flex;
            align-items: center;
            justify-content: center;
        }

            .exit-strip span {
                transform: rotate(-90deg);
                color: white;
                font-weight: bold;
                letter-spacing: 2px;
                font-size: 40px;
            }

        .exit-content {
            flex: 1;
            padding: 35px;
            display: flex;
            flex-direction: column;
            justify-content: space-between;
        }

        .exit-text {
            color: white;
            font-size: 35px;
            text-align: center;
            line-height: 1.4;
            padding-top: 80px;
        }

        .exit-buttons {
            display: flex;
            justify-content: center;
            gap: 40px;
        }

            .exit-buttons button {
                min-width: 280px;
                padding: 15px 0;
                font-size: 30px;
                border-radius: 10px;
                border: none;
                cursor: pointer;
                transition: transform 0.15s, opacity 0.15s;
            }

                .exit-buttons button:active {
                    transform: scale(0.95);
                }

        .btn-cancel {
            background: #452E68;
            color: white;
        }

        .btn-exit {
            background: #DB4827;
            color: white;
        }

    </style>
</head>
<body>
       <div id='videoContainer'>
        <video id='my-video' class='video-js' preload='auto' autoplay playsinline></video>

        <div id='TopControls'>
            <button id='backButton' title='Back'>
                <svg width='30' height='30' viewBox='0 0 30 30' fill='none' stroke='currentColor' stroke-width='2.5'
                     stroke-linecap='round' stroke-linejoin='round'>
                    <polyline points='15 18 9 12 15 6'></polyline>
                </svg>
            </button>
            <span id='videoTitle'></span>
        </div>

        <div id='customControls'>
            <div class='controls-main-row'>

                <div class='controls-left'>
                    <div class='time-display'>
                        <span id='timeDisplay1'>00:00:00</span> / <span id='timeDisplay2'>00:00:00</span>
                    </div>
                </div>

                <div class='controls-center'>
                    <button id='rewButton' class='control-btn' title='Rewind 30s'>
                        <svg width='32' height='32' viewBox='0 0 24 24' fill='currentColor'>
                            <path d='M11 18V6l-8.5 6 8.5 6zm.5-6l8.5 6V6l-8.5 6z' />
                        </svg>
                    </button>

                    <button id='playPauseButton' class='control-btn' title='Play/Pause'></button>

                    <button id='ffButton' class='control-btn' title='Forward 30s'>
                        <svg width='32' height='32' viewBox='0 0 24 24' fill='currentColor'>
                            <path d='M4 18l8.5-6L4 6v12zm9-12v12l8.5-6L13 6z' />
                        </svg>
                    </button>
                </div>

                <div class='controls-right'>
                    <button id='nextButton' class='control-btn icon-btn' title='Next'>
                        <svg width='28' height='28'
                             viewBox='0 0 24 24'
                             fill='none'
                             stroke='currentColor'
                             stroke-width='2'
                             stroke-linecap='round'
                             stroke-linejoin='round'>
                            <polygon points='5 4 15 12 5 20 5 4'></polygon>
                            <line x1='19' y1='5' x2='19' y2='19'></line>
                        </svg>
                    </button>
                </div>
            </div>

            <div class='seek-container'>
                <input type='range' id='seekBar' min='0' max='100' value='0'>
            </div>
        </div>

        <div class='confirm-popup' id='confirmPopup'>
            <div class='exit-popup'>
                <div class='exit-strip'>
                    <span>EXIT</span>
                </div>

                <div class='exit-content'>
                    <div class='exit-text'>
                        Are you sure you want to exit this player?
                    </div>

                    <div class='exit-buttons'>
                        <button class='btn-cancel' onclick='confirmExit(false)'>Cancel</button>
                        <button class='btn-exit' onclick='confirmExit(true)'>Exit</button>
                    </div>
                </div>
            </div>
        </div>

        <div id='resumePopup' class='confirm-popup' style='display: none; width: 470px;'>
            <div class='popup-header'>Alert</div>
            <div class='popup-body'>Would you like to continue watching this movie or start it over from the beginning?</div>
            <div class='popup-buttons'>
                <button class='confirm-btn' onclick='resumeChoice(false)'>Start Over</button>
                <button class='confirm-btn' onclick='resumeChoice(true)'>Continue Watching</button>
            </div>
        </div>

    </div>

    <script src='https://vjs.zencdn.net/8.20.0/video.min.js'></script>
    <script src='https://cdn.jsdelivr.net/npm/hls.js@latest'></script>


    <script>
        class VuplexPolyfill {
            constructor() {
                this._listeners = {};
                window.addEventListener('message', this._handleWindowMessage.bind(this));
            }
            addEventListener(eventName, listener) {
                if (!this._listeners[eventName]) { this._listeners[eventName] = []; }
                if (this._listeners[eventName].indexOf(listener) === -1) { this._listeners[eventName].push(listener); }
            }
            removeEventListener(eventName, listener) {
                if (!this._listeners[eventName]) return;
                const index = this._listeners[eventName].indexOf(listener);
                if (index !== -1) { this._listeners[eventName].splice(index, 1); }
            }
            postMessage(message) {
                const messageString = typeof message === 'string' ? message : JSON.stringify(message);
                parent.postMessage({ type: 'vuplex.postMessage', message: messageString }, '*');
            }
            _emit(eventName, ...args) {
                if (!this._listeners[eventName]) return;
                for (const listener of this._listeners[eventName]) {
                    try { listener(...args); }
                    catch (error) { console.error(`An error occurred while invoking the ${eventName} event handler.`, error); }
                }
            }
            _handleWindowMessage(event) {
                if (event.data && event.data.type === 'vuplex.postMessage') {
                    const value = event.data.message;
                    const vuplexMessageEvent = new Event('vuplexmessage');
                    vuplexMessageEvent.value = value;
                    vuplexMessageEvent.data = value;
                    window.dispatchEvent(vuplexMessageEvent);
                    this._emit('message', { value, data: value });
                }
            }
        }
        if (!window.vuplex) { window.vuplex = new VuplexPolyfill(); }

        const videoURL = '{{VIDEO_URL}}';
        document.getElementById('videoTitle').innerText = `{{VIDEO_NAME}}`;

        document.querySelector('.exit-strip span').innerText = `{{EXIT_TITLE}}`;
        document.querySelector('.exit-text').innerText = `{{EXIT_MESSAGE}}`;
        document.querySelector('.btn-cancel').innerText = `{{CANCEL_TXT}}`;
        document.querySelector('.btn-exit').innerText = `{{EXIT_TXT}}`;

        const player = videojs('my-video', {
            controls: false,
            autoplay: true,
            preload: 'auto',
            muted: false
        });

        const playPauseButton = document.getElementById('playPauseButton');
        const rewButton = document.getElementById('rewButton');
        const ffButton = document.getElementById('ffButton');
        const seekBar = document.getElementById('seekBar');
        const timeDisplay1 = document.getElementById('timeDisplay1');
        const timeDisplay2 = document.getElementById('timeDisplay2');


        
        if (videoURL.endsWith('.m3u8') && Hls.isSupported()) {
            const hls = new Hls();
            hls.loadSource(videoURL);
            hls.attachMedia(player.tech().el_);
            player.src({ src: videoURL, type: 'application/x-mpegURL' });
            hls.on(Hls.Events.MANIFEST_PARSED, function () {
                //player.play();
            });
        } else {
            player.src({ src: videoURL, type: 'video/mp4' });
        }



        //Switch Tab Logic
        let wasPlayingBeforeHide = false;
        let lastTimeBeforeHide = 0;
        document.addEventListener('visibilitychange', () => {
            if (document.hidden) {
                wasPlayingBeforeHide = !player.paused();
                lastTimeBeforeHide = player.currentTime();
            } else {
                // Tab became visible again → recover pipeline
                player.pause();

                const src = player.currentSource();

                player.reset();
                player.src(src);

                player.ready(() => {
                    if (!isNaN(lastTimeBeforeHide)) {
                        player.currentTime(lastTimeBeforeHide);
                    }

                    if (wasPlayingBeforeHide) {
                        player.play().catch(() => { });
                    }
                });
            }
        });



        //BackButton-ConfirmPopup
        document.getElementById('backButton').onclick = () => {
            document.getElementById('confirmPopup').style.display = 'block';
        };
        function confirmExit(confirm) {
            if (confirm) {
                player.pause();
                player.dispose();
                if (window.vuplex) window.vuplex.postMessage('exit');
            } else {
                document.getElementById('confirmPopup').style.display = 'none';
            }
        }



        //Play-Pause
        playPauseButton.addEventListener('click', () => {
            player[player.paused() ? 'play' : 'pause']();
        });
        const updatePlayPauseIcon = () => {
            document.getElementById('confirmPopup').style.display = 'none';
            playPauseButton.style.backgroundImage = player.paused() ? ""url('HOSTURL_StreamingAssets/WebViewAssets/PlayButton.png')"" : ""url('HOSTURL_StreamingAssets/WebViewAssets/PauseButton.png')"";
        };
        player.on('play', updatePlayPauseIcon);
        player.on('pause', updatePlayPauseIcon);
        updatePlayPauseIcon();



        //FF-Rew
        rewButton.addEventListener('click', () => {
            rewindVideo();
        });
        ffButton.addEventListener('click', () => {
            forwardVideo();
        });



        //Backword-Forword On Keyboard arrow
        document.addEventListener('keydown', (e) => {
        switch (e.key)
        {
          case 'ArrowLeft':
            rewindVideo();
            e.preventDefault();
            break;
          case 'ArrowRight':
            forwardVideo();
            e.preventDefault();
            break;
        }});
        function rewindVideo()
        {
            player.currentTime(Math.max(player.currentTime() - 30, 0));
        }
        function forwardVideo()
        {
            player.currentTime(Math.min(player.currentTime() + 30, player.duration()));
        }



        //SeekBar
        seekBar.addEventListener('mousedown', () => { player.pause(); });
        seekBar.addEventListener('touchstart', () => { player.pause(); });
        
        seekBar.addEventListener('input', () => {
            document.getElementById('confirmPopup').style.display = 'none';
        });
        
        seekBar.addEventListener('change', () => {
            const newTime = Number(seekBar.value);
            if (!isNaN(newTime) && isFinite(newTime)) {
                player.currentTime(newTime);
            }
                player.play();
        });



        //Time
        player.on('timeupdate', () => {
            const current = player.currentTime();
            const duration = player.duration();
            seekBar.value = current;
            seekBar.max = duration;
            timeDisplay1.textContent = `${formatTime(current)}`;
            timeDisplay2.textContent = `${formatTime(duration)}`;
        });
        const formatTime = (time) => {
            const h = Math.floor(time / 3600).toString().padStart(2, '0');
            const m = Math.floor((time % 3600) / 60).toString().padStart(2, '0');
            const s = Math.floor(time % 60).toString().padStart(2, '0');
            return `${h}:${m}:${s}`;
        };



        //SendRecentWatchData
        let intervalId = null;
        function sendPlaybackData() {
            const duraTime = player.duration();
            const currTime = player.currentTime();
            const bufferedEnd = player.bufferedEnd ? player.bufferedEnd() : currTime;

            if (!player.paused() && !player.seeking() && bufferedEnd >= currTime) {
                const position = currTime / duraTime;
                const remaining = duraTime - currTime;

                const output = `sendRecentWatchData|${position.toFixed(9)}/remaintime=${formatTime(remaining)}/currtime=${formatTime(currTime)}`;
                //console.log(output);
                if (window.vuplex) window.vuplex.postMessage(output);
            }
        }
        player.on('play', () => {
            if (!intervalId) {
                intervalId = setInterval(sendPlaybackData, 5000);
            }
        });
        function stopSendingData() {
            if (intervalId) {
                clearInterval(intervalId);
                intervalId = null;
            }
        }
        player.on('pause', stopSendingData);
        player.on('ended', stopSendingData);
        player.on('dispose', stopSendingData);



        //ResumePlay Popup
        let resumeTime = {{RECENTTIME}};
        player.ready(() => {
            if (resumeTime > 0) {
                player.pause();
                document.getElementById('resumePopup').style.display = 'block';
            }
        });
        function resumeChoice(continueWatching) {
            document.getElementById('resumePopup').style.display = 'none';
            if (continueWatching && resumeTime > 0) {
                player.one('loadedmetadata', () => {
                    const dura = player.duration();
                    const resumeTimeInSeconds = dura * resumeTime;
                    if (!isNaN(resumeTimeInSeconds) && isFinite(resumeTimeInSeconds)) {
                        player.currentTime(resumeTimeInSeconds);
                    }
                    player.play();
                });
            } else {
                player.currentTime(0);
                player.play();
            }
        }



        //VideoEnd
        player.on('ended', () => {
            player.pause();
            player.dispose();
            if (window.vuplex) window.vuplex.postMessage('EndReach');
        });



        //FullScreenOnDoubleClick
        player.el().addEventListener('dblclick', function () {
            if (document.fullscreenElement) {
                document.exitFullscreen();
            } else {
                document.documentElement.requestFullscreen().then(() => { player.trigger('resize'); });
            }
        });



        //NextEpisode
        document.getElementById('nextButton').onclick = () => {
           if (window.vuplex) window.vuplex.postMessage('NextEpisode');
        };



        //Control-Hide
        let controlsTimeout;
        const showControlsTemporarily = () => {
            document.getElementById('customControls').style.opacity = 1;
            document.getElementById('TopControls').style.opacity = 1;
            if (controlsTimeout) clearTimeout(controlsTimeout);
            controlsTimeout = setTimeout(() => {
                document.getElementById('customControls').style.opacity = 0;
                document.getElementById('TopControls').style.opacity = 0;
            }, 5000);
        };
        player.on('mousemove', showControlsTemporarily);
        player.on('touchstart', showControlsTemporarily);
        showControlsTemporarily();

    </script>
</body>
</html>";
    #endregion

    /// <summary>
    /// Every enable of this component builds and loads the page again from the current property
    /// values, so those values must be set before the component's GameObject is activated.
    /// </summary>
    private void OnEnable()
    {
        StartCoroutine(Initi());
    }

    /// <summary>
    /// Coroutine that shows the web view, waits for it to finish initializing, fills the template
    /// chosen by the mode flags and loads it. It also runs again on each episode switch, so the
    /// same steps replace the page for the new episode.
    /// </summary>
    IEnumerator Initi()
    {
        // Turned back on here because Button_NextAndPerviousEpisode deactivates the prefab just
        // before it reruns this coroutine.
        webglWebView.gameObject.SetActive(true);
        // Message handling is attached inside the Initialized callback, the point where the
        // prefab's WebView is first available to subscribe to.
        webglWebView.Initialized += (sender, eventArgs) =>
        {
            Debug.Log("webgl WebView Initialized Done");
            // MessageEmitted delivers each string the page sends through
            // window.vuplex.postMessage, and OnMessageReceived routes it.
            webglWebView.WebView.MessageEmitted += OnMessageReceived;
        };

        // Suspends until the prefab reports initialization. The WebView property is used only
        // after this point.
        yield return webglWebView.WaitUntilInitialized();

        // If the web view is still not initialized, no template is filled and nothing is loaded.
        if (webglWebView.WebView.IsInitialized)
        {
            Debug.Log("WebViewPrefab.WebView is now available");
            Debug.Log("Playing_Video: " + videoURL);

            string htmlContent = string.Empty;
            // The first true flag picks the template. Each branch replaces exactly the
            // placeholders its template contains.
            if (isLiveTv)
            {
                // Turns a .ts live address into a .m3u8 playlist address, so the page's .m3u8 test
                // routes it through hls.js; "a/b/123.ts" becomes "a/b/123.m3u8". The changed value
                // is stored back into videoURL.
                if (videoURL.EndsWith(".ts"))
                {
                    videoURL = ChangeVideoUrlExtension(videoURL, ".m3u8");
                }
                Debug.Log("LiveTv Template");

                // Each value goes through JsStringContent because it lands inside a JavaScript
                // string literal. The live page has no HOSTURL_, title or resume placeholders, so
                // only the URL and the four exit-dialog texts are replaced.
                htmlContent = LiveTvHtmlTemplate.Replace("{{VIDEO_URL}}", JsStringContent(videoURL))
                                                .Replace("{{EXIT_TITLE}}", JsStringContent(SettingManager.GetLocalized("Exit")))
                                                .Replace("{{EXIT_MESSAGE}}", JsStringContent(SettingManager.GetLocalized("Exit_Player_Note")))
                                                .Replace("{{CANCEL_TXT}}", JsStringContent(SettingManager.GetLocalized("Cancel")))
                                                .Replace("{{EXIT_TXT}}", JsStringContent(SettingManager.GetLocalized("Exit")));
            }
            else if (isMovie)
            {
                Debug.Log("Movie Template");

                // HOSTURL_ is replaced with BrowserBackHandler.Instace.hostURL as given, prefixing
                // the play/pause image paths. {{RECENTTIME}} is inserted raw, not escaped, because
                // the page uses it as a number literal. A null or empty value becomes "0" so the
                // statement "let resumeTime = …;" still has a value.
                htmlContent = MovieHtmlTemplate.Replace("HOSTURL_", BrowserBackHandler.Instace.hostURL)
                                               .Replace("{{VIDEO_URL}}", JsStringContent(videoURL))
                                               .Replace("{{VIDEO_NAME}}", JsStringContent(videoNAME))
                                               .Replace("{{RECENTTIME}}", string.IsNullOrEmpty(recentTIME) ? "0" : recentTIME)
                                               .Replace("{{EXIT_TITLE}}", JsStringContent(SettingManager.GetLocalized("Exit")))
                                               .Replace("{{EXIT_MESSAGE}}", JsStringContent(SettingManager.GetLocalized("Exit_Player_Note")))
                                               .Replace("{{CANCEL_TXT}}", JsStringContent(SettingManager.GetLocalized("Cancel")))
                                               .Replace("{{EXIT_TXT}}", JsStringContent(SettingManager.GetLocalized("Exit")));
            }
            else if (isSeries)
            {
                Debug.Log("Series Template");

                // Fills videoURL and videoNAME from playSeriesEpisodes[currentVideoIndex] before
                // the placeholders are replaced. The series page therefore always plays the
                // episode at the current index, whatever videoURL held before.
                PlayNext();

            // Same substitutions as the movie page. This page also has a Next button that posts
            // "NextEpisode".
            htmlContent = SeriesHtmlTemplate.Replace("HOSTURL_", BrowserBackHandler.Instace.hostURL)
                                            .Replace("{{VIDEO_URL}}", JsStringContent(videoURL))
                                            .Replace("{{VIDEO_NAME}}", JsStringContent(videoNAME))
                                            .Replace("{{RECENTTIME}}", string.IsNullOrEmpty(recentTIME) ? "0" : recentTIME)
                                            .Replace("{{EXIT_TITLE}}", JsStringContent(SettingManager.GetLocalized("Exit")))
                                            .Replace("{{EXIT_MESSAGE}}", JsStringContent(SettingManager.GetLocalized("Exit_Player_Note")))
                                            .Replace("{{CANCEL_TXT}}", JsStringContent(SettingManager.GetLocalized("Cancel")))
                                            .Replace("{{EXIT_TXT}}", JsStringContent(SettingManager.GetLocalized("Exit")));
            }

            // Replaces whatever page the web view showed before, which is how an episode switch
            // swaps one video for another.
            webglWebView.WebView.LoadHtml(htmlContent);
        }
    }

    /// <summary>
    /// Routes the strings the page posts: "exit", "EndReach" and "NextEpisode" by exact match, and
    /// a message containing "sendRecentWatchData" by substring. Because the chain tests "exit" and
    /// "EndReach" before the substring check, those two exact strings never reach it. Any other
    /// message is only logged.
    /// </summary>
    private void OnMessageReceived(object sender, EventArgs<string> e)
    {
        Debug.Log("Message received from JavaScript: " + e.Value);
        // The page posts "exit" only after the user presses Exit in its confirm popup, by which
        // point it has already paused and disposed its video.js player.
        if (e.Value == "exit")
        {
            Debug.Log("User confirmed back. Handle scene change or UI here.");

            // The back call follows the same flag order as the template choice, so it targets the
            // screen that belongs to the page that sent the message.
            if (isLiveTv)
            {
                DetailManager.Instance.BackFromFSLiveTvPlayer();
            }
            else if (isMovie)
            {
                DetailManager.Instance.BackFromFSMoviePlayer();
            }
            else if (isSeries)
            {
                DetailManager.Instance.BackFromFSSeriesPlayer();
            }

            // Only the exit path destroys the web view object; the end-of-video and next-episode
            // paths leave it in place.
            Destroy(webglWebView.gameObject);
        }
        else if (e.Value == "EndReach")
        {
            Debug.Log("Video Has End");
            // Only movies go back to the detail screen when playback ends. A series page has
            // already disposed its player when it posts "EndReach", and nothing more happens here;
            // the live page never posts it.
            if (isMovie)
            {
                DetailManager.Instance.BackFromFSMoviePlayer();
            }
        }
        else if (e.Value.Contains("sendRecentWatchData"))
        {
            Debug.Log("AddRecentWatch Call");
            // InputData[0] is the tag and InputData[1] the payload
            // "fraction/remaintime=hh:mm:ss/currtime=hh:mm:ss", with the fraction written to nine
            // decimal places.
            string[] InputData = e.Value.Split('|');
        }
        else if (e.Value == "NextEpisode")
        {
            Debug.Log("NextEpisode");
            if (isSeries)
            {
                // Steps one episode forward. On the last episode the call returns without
                // reloading, and the current video keeps playing.
                Button_NextAndPerviousEpisode(1);
            }
        }
    }


    private static string JsStringContent(string value)
    {
        // Null or empty input gives an empty result, which leaves an empty literal in the page,
        // such as const videoURL = ''.
        if (string.IsNullOrEmpty(value)) return string.Empty;
        // Starts with capacity equal to the input length; each escaped char adds six characters,
        // and the builder grows as needed.
        StringBuilder sb = new StringBuilder(value.Length);
        foreach (char c in value)
        {
            if (c < 0x80 && (char.IsLetterOrDigit(c) || "-_.:/?=&%,;+~@!*()# ".IndexOf(c) >= 0))
                sb.Append(c);
            else
                sb.Append("\\u").Append(((int)c).ToString("x4"));
        }
        return sb.ToString();
    }

    /// <summary>
    /// Swaps the extension of the last path segment, or appends one when there is none. For
    /// example, "a/b/123.ts" with ".m3u8" becomes "a/b/123.m3u8".
    /// </summary>
    string ChangeVideoUrlExtension(string originalUrl, string newExtension)
    {
        // A null or empty URL or extension returns the original URL unchanged.
        if (string.IsNullOrEmpty(originalUrl) || string.IsNullOrEmpty(newExtension))
        {
            return originalUrl;
        }

        // Accepts "m3u8" as well as ".m3u8" by adding the missing dot.
        if (!newExtension.StartsWith("."))
        {
            newExtension = "." + newExtension;
        }

        // Drops everything from the first '?' and then from the first '#', so dots in a query or
        // fragment are not taken for an extension.
        string urlWithoutQuery = originalUrl.Split('?')[0].Split('#')[0];

        // A dot counts as an extension only when it comes after the last slash. In "x.y/live/123"
        // the dot sits at 1 and the last slash at 8, so the URL gets ".m3u8" appended instead of
        // being cut at the host.
        int lastDotIndex = urlWithoutQuery.LastIndexOf('.');
        int lastSlashIndex = urlWithoutQuery.LastIndexOf('/');

        if (lastDotIndex > lastSlashIndex)
        {
            // The query-free copy is a prefix of originalUrl, so the dot index is valid in both
            // strings. Anything after the old extension is not kept: "a/b/123.ts?t=1" becomes
            // "a/b/123.m3u8".
            return originalUrl.Substring(0, lastDotIndex) + newExtension;
        }
        else
        {
            // There is no extension in the last segment, so the new one is appended to the full
            // original string: "a/b/123" becomes "a/b/123.m3u8".
            return originalUrl + newExtension;
        }
    }



    #region Series

    /// <summary>
    /// Turns the episode at currentVideoIndex into videoNAME and videoURL. It loads nothing itself;
    /// Initi fills the series template right after this returns.
    /// </summary>
    void PlayNext()
    {
        // The index must already be in range: an empty list or an out-of-range index makes this
        // indexer throw.
        EpisodeDataClass OneEpisode = playSeriesEpisodes[currentVideoIndex];
        // The episode title becomes the page's {{VIDEO_NAME}}.
        videoNAME = OneEpisode.title;

        // The open playlist's type string decides how the stream address is built.
        PlaylistDataClass selectedPlaylist = ProfileManager.Instance.openPlaylist;
        string AvailableURL = string.Empty;

        // Types "1" and "5" build dns + "/series/" + username + "/" + password + "/" + id + "." +
        // container_extension; an episode with id 77 and extension mkv ends in "/77.mkv".
        if (selectedPlaylist.type == "1" || selectedPlaylist.type == "5")
        {
            AvailableURL = selectedPlaylist.dns + "/series/" + selectedPlaylist.username + "/" + selectedPlaylist.password + "/" + OneEpisode.id + "." + OneEpisode.container_extension;
        }
        else if (selectedPlaylist.type == "4")
        {
            // Type "4" takes a ready-made link from the episode's links object.
            AvailableURL = GetAvailableURL(OneEpisode.links);
        }

        // For any other playlist type, AvailableURL is still string.Empty, and that empty value is
        // what gets stored.
        videoURL = AvailableURL;

        Debug.Log("PlayEpisode: " + OneEpisode.id);
    }

    /// <summary>
    /// Returns the first link that is not null, trying mkv, m3u8, ts, mp4, avi and divx in that
    /// order, or "" when all six are null. The ?? operator tests only for null, so an empty-string
    /// link is returned as it is.
    /// </summary>
    string GetAvailableURL(LinksClass urlList)
    {
        return urlList.mkv ??
               urlList.m3u8 ??
               urlList.ts ??
               urlList.mp4 ??
               urlList.avi ??
               urlList.divx ?? "";
    }


    /// <summary>
    /// step is +1 or -1. A target outside 0..Count-1 is ignored, so the index always stays
    /// valid for PlayNext.
    /// </summary>
    void Button_NextAndPerviousEpisode(int step)
    {
        // Computes the target index first, so a rejected step leaves currentVideoIndex and the
        // playing episode untouched.
        int nextVideoIndex = currentVideoIndex + step;
        // Stepping back from the first episode (index 0 with step -1 gives -1) does nothing.
        if (nextVideoIndex < 0) { return; }
        // Stepping past the last episode does nothing; with 10 episodes, index 9 plus 1 gives 10,
        // which equals Count and is rejected.
        if (nextVideoIndex >= playSeriesEpisodes.Count) { return; }

        // Stores the same value as nextVideoIndex, now known to lie within 0..Count-1.
        currentVideoIndex = currentVideoIndex + step;

        // Hides the web view and reruns Initi, which reactivates it, calls PlayNext for the new
        // index through the series branch and loads a fresh page. That branch runs only if
        // isLiveTv and isMovie are false.
        webglWebView.gameObject.SetActive(false);
        StartCoroutine(Initi());
    }
    #endregion
}
