// The functions the app's components invoke through IJSRuntime.

// Loads a script of the app once; resolves when it has run.
window.loadScript = function (src) {
    if (document.querySelector(`script[data-src="${src}"]`)) {
        return Promise.resolve();
    }
    return new Promise((resolve, reject) => {
        const script = document.createElement('script');
        script.src = src;
        script.dataset.src = src;
        script.onload = () => resolve();
        script.onerror = () => reject(new Error(`Failed to load ${src}`));
        document.body.appendChild(script);
    });
};

// Slide-to-act controls: the knob is dragged to the end of the slider and released there to act.
window.QualavoSlider = (function () {
    let dotnetObject = null;

    function makeDraggable(slider, onCompleted) {
        const container = slider.querySelector('.knob-container');
        const knob = slider.querySelector('.knob');
        if (!container || !knob || slider.dataset.sliderReady === 'true') {
            return;
        }
        slider.dataset.sliderReady = 'true';
        let startX = 0;
        let offset = 0;
        let dragging = false;
        const maxOffset = () => Math.max(slider.clientWidth - knob.offsetWidth, 1);
        const moveTo = (x) => {
            offset = Math.min(Math.max(x, 0), maxOffset());
            knob.style.transform = `translateX(${offset}px)`;
            slider.classList.toggle('at-end', offset >= maxOffset() * 0.9);
        };
        knob.addEventListener('pointerdown', (e) => {
            dragging = true;
            startX = e.clientX - offset;
            knob.setPointerCapture(e.pointerId);
        });
        knob.addEventListener('pointermove', (e) => {
            if (dragging) {
                moveTo(e.clientX - startX);
            }
        });
        const release = async () => {
            if (!dragging) {
                return;
            }
            dragging = false;
            const completed = offset >= maxOffset() * 0.9;
            moveTo(0);
            if (completed) {
                await onCompleted();
            }
        };
        knob.addEventListener('pointerup', release);
        knob.addEventListener('pointercancel', release);
    }

    return {
        setDotnetObject: function (obj) {
            dotnetObject = obj;
        },
        // The clock-in/out and check-in sliders of the dashboard.
        initializeSliders: function () {
            document.querySelectorAll('.slider:not(.static):not([id])').forEach((slider) => {
                makeDraggable(slider, async () => {
                    if (!dotnetObject) {
                        return;
                    }
                    if (slider.classList.contains('checkIn')) {
                        await dotnetObject.invokeMethodAsync('CheckIn');
                    } else {
                        await dotnetObject.invokeMethodAsync('ClockInOut');
                    }
                });
            });
        },
        // A slider of its own with its own component.
        initializeSlider: function (sliderId, obj) {
            const slider = document.getElementById(sliderId);
            if (slider) {
                makeDraggable(slider, () => obj.invokeMethodAsync('SlideCompleted'));
            }
        }
    };
})();

// Reports how much of a playing video has been watched (0-100).
window.QualavoVideoPlayer = {
    trackProgress: function (video, obj) {
        if (!video) {
            return;
        }
        video.addEventListener('timeupdate', () => {
            if (video.duration > 0) {
                obj.invokeMethodAsync('VideoProgressChanged', video.currentTime / video.duration * 100);
            }
        });
    }
};
