// Loaded by AnchoredContentBox: keeps the focused input of a bottom-anchored box in view above the keyboard.
window.moveInput = function () {
    document.querySelectorAll('.anchor-bottom input, .anchor-bottom textarea').forEach((input) => {
        if (input.dataset.moveInput === 'true') {
            return;
        }
        input.dataset.moveInput = 'true';
        input.addEventListener('focus', () => setTimeout(() => input.scrollIntoView({ block: 'center' }), 300));
    });
};
